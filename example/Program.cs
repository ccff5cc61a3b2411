/*
 * Writes two log entries through LogPara, one built from queued lines and one from a caught
 * exception, then reads them back. LogHelper.Get returns one page of master records plus the
 * overall match count, and LogHelper.GetDtls fetches each master's lines by its GUID.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZENDARIX.TOOLS.LOG.Example
{
    /// <summary>
    /// Records two entries as a back end does, then searches them with the SearchDto given as
    /// JSON in the first argument and prints each entry with its lines, and the total.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            #region 记录

            // The arguments are title, type and source; the tests read the second back as
            // CN_S_LOG_TYPE and the third as CN_S_LOG_FROM.
            LogPara log = new LogPara("Sync stock", "OP", "TASK");
            log.Push("read 12 items from the warehouse");
            log.Push("wrote 12 items to the shop");
            log.Add();

            LogPara error = new LogPara("Sync orders", "ERR", "TASK");
            try
            {
                throw new TimeoutException("the shop did not answer");
            }
            catch (Exception ex)
            {
                error.PushAndAdd(ex);
            }

            #endregion

            #region 查询

            // The default filters on the source TASK, which both entries above were given, so a
            // run with no argument lists them.
            string json = args.Length > 0 ? args[0]
                : "{ \"PageIndex\": 1, \"PageSize\": 10, \"SearchCondition\": { \"CN_S_LOG_FROM\": \"TASK\" } }";
            SearchDto searchModel = JsonConvert.DeserializeObject<SearchDto>(json);

            int total;
            List<TN_AB_LOGMSTEntity> logMsts = LogHelper.Get(searchModel, out total);
            foreach (TN_AB_LOGMSTEntity logMst in logMsts)
            {
                Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2} from {3}", logMst.CN_T_CREATE.ToLocalTime(),
                    logMst.CN_S_LOG_TYPE, logMst.CN_S_LOG_TITLE, logMst.CN_S_LOG_FROM);
                foreach (TN_AB_LOGDTLEntity logDtl in LogHelper.GetDtls(logMst.CN_S_GUID))
                    Console.WriteLine("  {0}. {1}", logDtl.CN_S_LOG_INDEX, logDtl.CN_S_LOG_CONTENT);
            }
            Console.WriteLine("total: {0}", total);

            #endregion
        }
    }
}
