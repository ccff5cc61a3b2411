using Newtonsoft.Json;

using MongoDB.Bson;
using System;

namespace ZENDARIX.TOOLS.LOG
{
    /// <summary>
    /// 日志明细
    /// </summary>
     public class TN_AB_LOGDTLEntity
    {
        /// <summary>
        /// 忽略MongDB主键(因为MongDB主键不支持该关键字，只允许存在_id主键)
        /// </summary>
        [JsonIgnore]
        public ObjectId _id { get; set; }
        /// <summary>
        /// 父Guid
        /// </summary>
        public string CN_S_PARENT_GUID { get; set; }
        /// <summary>
        /// 顺序
        /// </summary>
        public int CN_S_LOG_INDEX { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string CN_S_LOG_TITLE { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string CN_S_LOG_CONTENT { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CN_T_CREATE { get; set; }
    }
}
