namespace ZENDARIX.TOOLS.LOG
{
    /// <summary>
    /// PageIndex starts at 1. SearchCondition is dynamic: Get reads its type, source, title,
    /// content, start and end members as strings.
    /// </summary>
    public class SearchDto
    {
        /// <summary>
        /// 误门禁票据(如提交则忽部分条件)
        /// </summary>
        public string TokenId { get; set; }
        /// <summary>
        /// 页码从1开始
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// 页长
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// 是否为导出
        /// </summary>
        public bool IsExport { get; set; }
        /// <summary>
        /// 查询条件
        /// </summary>
        public dynamic SearchCondition { get; set; }
    }
}
