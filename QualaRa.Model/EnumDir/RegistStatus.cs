namespace QualaRa.Model.EnumDir
{
    /// <summary>
    /// 设备绑定状态
    /// </summary>
    public enum RegistStatus
    {
        /// <summary>
        /// 搜索到sn
        /// </summary>
        SearchSn = 0,

        /// <summary>
        /// 注册中
        /// </summary>
        Registing = 1,

        /// <summary>
        /// 注册成功
        /// </summary>
        RegistSuccess = 2,

        /// <summary>
        /// 注册失败
        /// </summary>
        RegistFail = 3,
    }
}
