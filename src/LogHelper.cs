/*
 * Stores and queries log entries in MongoDB as one master record in TN_AB_LOGMST plus ordered
 * detail lines in TN_AB_LOGDTL, linked by each line's CN_S_PARENT_GUID holding the master's
 * CN_S_GUID. Get builds an AND of filters from a dynamic condition and returns one page of masters
 * with the unpaged total, GetDtls returns one master's lines in order, the Add methods only
 * insert, and CleanUp deletes from both collections by creation time.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZENDARIX.MData;

namespace ZENDARIX.TOOLS.LOG
{
    public class LogHelper
    {
        /// <summary>
        /// Each non-empty condition field adds one filter and all are combined with AND; total uses
        /// the same filter before paging, so it counts every matching master, not just the returned
        /// page.
        /// </summary>
        public static List<TN_AB_LOGMSTEntity> Get(SearchDto searchModel, out int total)
        {
            #region 条件

            List<IMongoQuery> querys = new List<IMongoQuery>();
            // SearchCondition is dynamic, so fields are read by name at run time; when it is null
            // no filter is added and query stays null.
            if (searchModel.SearchCondition != null)
            {
                string CN_S_LOG_TYPE = searchModel.SearchCondition.CN_S_LOG_TYPE;
                // Type must match exactly, whereas source and title below match as substrings.
                if (!string.IsNullOrEmpty(CN_S_LOG_TYPE))
                    querys.Add(Query.EQ("CN_S_LOG_TYPE", CN_S_LOG_TYPE));

                #region CN_S_LOG_FROM
                string CN_S_LOG_FROM = searchModel.SearchCondition.CN_S_LOG_FROM;
                // Regex.Escape makes the input literal, so "a.b" matches only the text "a.b", not
                // "axb".
                if (!string.IsNullOrEmpty(CN_S_LOG_FROM))
                    querys.Add(Query.Matches("CN_S_LOG_FROM", new BsonRegularExpression(Regex.Escape(CN_S_LOG_FROM))));
                #endregion

                #region CN_S_LOG_TITLE
                string CN_S_LOG_TITLE = searchModel.SearchCondition.CN_S_LOG_TITLE;
                if (!string.IsNullOrEmpty(CN_S_LOG_TITLE))
                    querys.Add(Query.Matches("CN_S_LOG_TITLE", new BsonRegularExpression(Regex.Escape(CN_S_LOG_TITLE))));
                #endregion

                #region CN_S_LOG_CONTENT
                // Content is held by the detail lines, so it picks the entries that own a matching line.
                string CN_S_LOG_CONTENT = searchModel.SearchCondition.CN_S_LOG_CONTENT;
                // Distinct drops parent guids repeated when several lines of one entry match; if
                // no line matches, the $in list is empty and no master is returned.
                if (!string.IsNullOrEmpty(CN_S_LOG_CONTENT))
                    querys.Add(Query.In("CN_S_GUID", MongoDBSingleton.Instance.Find<TN_AB_LOGDTLEntity>(Query.Matches("CN_S_LOG_CONTENT", new BsonRegularExpression(Regex.Escape(CN_S_LOG_CONTENT))), new SortByDocument(), "TN_AB_LOGDTL")
                        .Select(d => (BsonValue)d.CN_S_PARENT_GUID).Distinct()));
                #endregion

                #region CN_T_START
                string CN_T_START = searchModel.SearchCondition.CN_T_START;
                // Convert.ToDateTime throws on text it cannot parse, so a bad date fails the whole
                // search.
                if (!string.IsNullOrEmpty(CN_T_START))
                {
                    querys.Add(Query.GTE("CN_T_CREATE", Convert.ToDateTime(CN_T_START)));
                }
                #endregion

                #region CN_T_END
                string CN_T_END = searchModel.SearchCondition.CN_T_END;
                if (!string.IsNullOrEmpty(CN_T_END))
                {
                    querys.Add(Query.LTE("CN_T_CREATE", Convert.ToDateTime(CN_T_END)));
                }
                #endregion
            }

            IMongoQuery query = null;
            if (querys.Any()) query = Query.And(querys);

            #endregion

            #region 查询

            //总数
            total = Convert.ToInt32(MongoDBSingleton.Instance.FindCount<TN_AB_LOGMSTEntity>(query, "TN_AB_LOGMST"));

            //Msg
            return MongoDBSingleton.Instance.Find<TN_AB_LOGMSTEntity>(query, searchModel.PageIndex, searchModel.PageSize, new SortByDocument { { "CN_T_CREATE", -1 }, { "CN_S_LOG_INDEX", 1 } }, "TN_AB_LOGMST");

            #endregion
        }

        /// <summary>
        /// Lines are sorted by CN_S_LOG_INDEX, which returns them in the order LogPara numbered
        /// them.
        /// </summary>
        public static List<TN_AB_LOGDTLEntity> GetDtls(string mstGuid)
        {
            #region 条件

            List<IMongoQuery> querys = new List<IMongoQuery>();
            querys.Add(Query.EQ("CN_S_PARENT_GUID", mstGuid));

            IMongoQuery query = null;
            if (querys.Any()) query = Query.And(querys);

            #endregion

            #region 查询

            //Msg
            return MongoDBSingleton.Instance.Find<TN_AB_LOGDTLEntity>(query, new SortByDocument { { "CN_S_LOG_INDEX", 1 } }, "TN_AB_LOGDTL");

            #endregion
        }

        public static void AddMst(TN_AB_LOGMSTEntity logMst)
        {
            //添加
            MongoDBSingleton.Instance.Insert<TN_AB_LOGMSTEntity>(logMst, "TN_AB_LOGMST");
        }

        public static void AddDtls(List<TN_AB_LOGDTLEntity> logDtls)
        {
            //添加
            MongoDBSingleton.Instance.Insert<TN_AB_LOGDTLEntity>(logDtls, "TN_AB_LOGDTL");
        }

        /// <summary>
        /// 清除过期日志
        /// </summary>
        /// <param name="hour">时</param>
        /// <param name="day">天</param>
        public static void CleanUp(int hour, int day)
        {
            #region 初始时间

            // Hours and days are both subtracted and non-positive values are ignored: hour 2 with
            // day 1 gives now minus 26 hours, while both zero leave the cutoff at now, so every
            // entry created so far is removed.
            DateTime dtTime = DateTime.Now;
            if (hour > 0) dtTime = dtTime.AddHours(-hour);
            if (day > 0) dtTime = dtTime.AddDays(-day);
            // Each collection is filtered by its own CN_T_CREATE, not by the master-to-line link.
            IMongoQuery query = Query.LTE("CN_T_CREATE", dtTime);

            #endregion

            #region 删除

            //主表
            MongoDBSingleton.Instance.Remove<TN_AB_LOGMSTEntity>(query, "TN_AB_LOGMST");

            //明细表
            MongoDBSingleton.Instance.Remove<TN_AB_LOGMSTEntity>(query, "TN_AB_LOGDTL");

            #endregion
        }
    }
}
