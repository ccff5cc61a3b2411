// Stand-in for the query builders of MongoDB's old legacy C# driver (Query, IMongoQuery,
// SortByDocument), which no registry serves here. Each builds the plain BsonDocument filter or
// sort that MongoDB understands; MongoDBSingleton hands it to the real MongoDB.Driver.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoDB.Driver
{
    /// <summary>
    /// A filter, held as a plain BsonDocument.
    /// </summary>
    public interface IMongoQuery
    {
        BsonDocument Document { get; }
    }

    /// <summary>
    /// A filter built by Query.
    /// </summary>
    public class QueryDocument : IMongoQuery
    {
        public QueryDocument(BsonDocument document)
        {
            Document = document;
        }

        public BsonDocument Document { get; private set; }
    }

    /// <summary>
    /// A sort of name/direction pairs (1 ascending, -1 descending), built with a collection
    /// initializer.
    /// </summary>
    public class SortByDocument : IEnumerable<BsonElement>
    {
        public BsonDocument Document { get; } = new BsonDocument();

        public void Add(string name, int direction)
        {
            Document.Add(name, direction);
        }

        public IEnumerator<BsonElement> GetEnumerator()
        {
            return Document.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace MongoDB.Driver.Builders
{
    /// <summary>
    /// Builds filters: {f: v}, {f: /re/}, {f: {$gte: v}}, {f: {$lte: v}}, {f: {$in: [...]}} and
    /// {$and: [...]}.
    /// </summary>
    public static class Query
    {
        public static IMongoQuery EQ(string name, BsonValue value)
        {
            return new QueryDocument(new BsonDocument(name, value));
        }

        public static IMongoQuery Matches(string name, BsonRegularExpression regex)
        {
            return new QueryDocument(new BsonDocument(name, regex));
        }

        public static IMongoQuery GTE(string name, BsonValue value)
        {
            return new QueryDocument(new BsonDocument(name, new BsonDocument("$gte", value)));
        }

        public static IMongoQuery LTE(string name, BsonValue value)
        {
            return new QueryDocument(new BsonDocument(name, new BsonDocument("$lte", value)));
        }

        public static IMongoQuery In(string name, IEnumerable<BsonValue> values)
        {
            return new QueryDocument(new BsonDocument(name, new BsonDocument("$in", new BsonArray(values))));
        }

        public static IMongoQuery And(IEnumerable<IMongoQuery> queries)
        {
            return new QueryDocument(new BsonDocument("$and", new BsonArray(queries.Select(q => q.Document))));
        }
    }
}
