using Newtonsoft.Json;

using MongoDB.Bson;
using System;

namespace ZENDARIX.TOOLS.LOG
{
    /// <summary>
    /// 日志主体
    /// </summary>
    public class TN_AB_LOGMSTEntity
    {
        /// <summary>
        /// 忽略MongDB主键(因为MongDB主键不支持该关键字，只允许存在_id主键)
        /// </summary>
        [JsonIgnore]
        public ObjectId _id { get; set; }
        /// <summary>
        /// 唯一Guid
        /// </summary>
        public string CN_S_GUID { get; set; }
        /// <summary>
        /// 类型(OP:操作,ERR:错误,WAR:警告,INFO:信息)
        /// </summary>
        public string CN_S_LOG_TYPE { get; set; }
        /// <summary>
        /// 来源(API,SYS,TASK)
        /// </summary>
        public string CN_S_LOG_FROM { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string CN_S_LOG_TITLE { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CN_T_CREATE { get; set; }
    }
}
