/*
 * Collects one log entry while work runs: the constructor prepares a master with a new guid, and
 * each message becomes a detail line pointing at that guid with the next index. Push only buffers
 * lines in memory; Add writes the master on first use, then the buffered lines, and empties the
 * buffer. Lines pushed but never followed by an Add are not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENDARIX.TOOLS.LOG
{
    public class LogPara
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int index { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 来源
        /// </summary>
        public string from { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create { get; set; }
        /// <summary>
        /// 日志主体(MST)
        /// </summary>
        public TN_AB_LOGMSTEntity logMst { get; set; }
        /// <summary>
        /// 日志明细(DTL)
        /// </summary>
        public List<TN_AB_LOGDTLEntity> logDtls { get; set; }
        /// <summary>
        /// Push到数据库状态
        /// </summary>
        public bool isExistMst { get; set; }

        private int logType = 0;


        /// <summary>
        /// All lines take create as their time, so they share the constructor's moment, while the
        /// master stamps its own DateTime.Now.
        /// </summary>
        public LogPara(string title, string type = "INFO", string from = "API")
        {
            this.title = title;
            this.type = type;
            this.from = from;
            this.create = DateTime.Now;
            this.isExistMst = false;
            logMst = new TN_AB_LOGMSTEntity()
            {
                CN_S_GUID = Guid.NewGuid().ToString(),
                CN_S_LOG_TYPE = type,
                CN_S_LOG_FROM = from,
                CN_S_LOG_TITLE = title,
                CN_T_CREATE = DateTime.Now,
            };
            logDtls = new List<TN_AB_LOGDTLEntity>();
            // Numbering starts at 1 and is never reset, so indexes keep growing across flushes.
            index = 1;
        }

        /// <summary>
        /// 增加信息
        /// </summary>
        /// <param name="content"></param>
        public void PushAndAdd(string content)
        {
            Push(content);
            Add();
        }

        public void PushAndAdd(Exception ex)
        {
            // Only the exception message is kept, after a fixed prefix; the stack trace is not
            // logged.
            Push("系统执行异常，原因：" + ex.Message);
            Add();
        }

        /// <summary>
        /// 增加信息不推送到数据库
        /// </summary>
        /// <param name="content"></param>
        public void Push(string content)
        {
            logDtls.Add(new TN_AB_LOGDTLEntity()
            {
                CN_S_PARENT_GUID = logMst.CN_S_GUID,
                CN_S_LOG_INDEX = index,
                CN_S_LOG_TITLE = title,
                CN_S_LOG_CONTENT = content,
                CN_T_CREATE = create,
            });

            index++;
        }

        /// <summary>
        /// 增加信息
        /// </summary>
        public void Add()
        {
            // isExistMst makes later flushes insert lines only, so the master is written once.
            if (!isExistMst)
            {
                LogHelper.AddMst(logMst);
                isExistMst = true;
            }

            LogHelper.AddDtls(logDtls);

            // The written lines are cleared; the master stays, so further lines join the same entry.
            logDtls.Clear();
        }

        /// <summary>
        /// 增加信息
        /// </summary>
        /// <param name="content"></param>
        public void Add(string content)
        {
            // Earlier pushed lines are written with the new one in a single insert: Push("a"),
            // Push("b"), Add("c") stores indexes 1, 2 and 3 together.
            if (!isExistMst)
            {
                LogHelper.AddMst(logMst);
                isExistMst = true;
            }

            logDtls.Add(new TN_AB_LOGDTLEntity()
            {
                CN_S_PARENT_GUID = logMst.CN_S_GUID,
                CN_S_LOG_INDEX = index,
                CN_S_LOG_TITLE = title,
                CN_S_LOG_CONTENT = content,
                CN_T_CREATE = create,
            });

            LogHelper.AddDtls(logDtls);
            logDtls.Clear();

            index++;
        }
    }
}
