/*
 * Wraps one MongoDB database, chosen once from the connection URL, behind generic count, paged or
 * full find, insert and delete calls that name their collection on each call. Callers pass
 * legacy-style IMongoQuery and SortByDocument values, and each method unwraps them to
 * BsonDocuments. Filter turns a missing query into an empty filter.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;

namespace ZENDARIX.MData
{
    /// <summary>
    /// One shared connection to the log database. The environment variable MONGODB_URL sets it,
    /// its path naming the database; default mongodb://localhost:27017/LOG. A null query matches
    /// every document.
    /// </summary>
    public class MongoDBSingleton
    {
        /// <summary>
        /// Built by the static initializer, so the environment variable is read only once per
        /// process and changing it later has no effect.
        /// </summary>
        private static readonly MongoDBSingleton instance = new MongoDBSingleton();

        private readonly IMongoDatabase database;

        private MongoDBSingleton()
        {
            string url = Environment.GetEnvironmentVariable("MONGODB_URL");
            if (string.IsNullOrEmpty(url)) url = "mongodb://localhost:27017/LOG";
            MongoUrl mongoUrl = new MongoUrl(url);
            database = new MongoClient(mongoUrl).GetDatabase(mongoUrl.DatabaseName);
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static MongoDBSingleton Instance
        {
            get { return instance; }
        }

        #region 查询

        /// <summary>
        /// Counts every match regardless of paging, so pairing it with the paged Find gives both a
        /// page and its total.
        /// </summary>
        public long FindCount<T>(IMongoQuery query, string collectionName)
        {
            return database.GetCollection<T>(collectionName).CountDocuments(Filter(query));
        }

        /// <summary>
        /// One page, sorted; pageIndex starts at 1.
        /// </summary>
        public List<T> Find<T>(IMongoQuery query, int pageIndex, int pageSize, SortByDocument sortBy, string collectionName)
        {
            // Sorting comes before Skip and Limit so pages follow the sort order; with pageIndex 2
            // and pageSize 2, two documents are skipped and at most two are returned.
            return database.GetCollection<T>(collectionName).Find(Filter(query)).Sort(sortBy.Document)
                .Skip((pageIndex - 1) * pageSize).Limit(pageSize).ToList();
        }

        public List<T> Find<T>(IMongoQuery query, SortByDocument sortBy, string collectionName)
        {
            return database.GetCollection<T>(collectionName).Find(Filter(query)).Sort(sortBy.Document).ToList();
        }

        #endregion

        #region 添加删除

        public void Insert<T>(T document, string collectionName)
        {
            database.GetCollection<T>(collectionName).InsertOne(document);
        }

        /// <summary>
        /// An empty list writes nothing.
        /// </summary>
        public void Insert<T>(List<T> documents, string collectionName)
        {
            if (documents.Count == 0) return;
            database.GetCollection<T>(collectionName).InsertMany(documents);
        }

        public void Remove<T>(IMongoQuery query, string collectionName)
        {
            // Through Filter, a null query deletes every document in the collection.
            database.GetCollection<T>(collectionName).DeleteMany(Filter(query));
        }

        #endregion

        private static BsonDocument Filter(IMongoQuery query)
        {
            return query == null ? new BsonDocument() : query.Document;
        }
    }
}
