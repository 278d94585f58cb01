namespace QualaRa.Model.EnumDir
{
    /// <summary>
    /// 搜索sn码状态
    /// </summary>
    public enum SearchSnStatus
    {
        /// <summary>
        /// 搜索中
        /// </summary>
        Searching = 0,

        /// <summary>
        /// 搜索成功
        /// </summary>
        Success = 1,

        /// <summary>
        /// 搜索异常
        /// </summary>
        Error = 2,

        /// <summary>
        /// 输入sn码
        /// </summary>
        Input = 3,
    }
}
