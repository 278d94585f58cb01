namespace QualaRa.Model.EnumDir
{
    /// <summary>
    /// 未查询到客户端原因
    /// </summary>
    public enum DeviceErrorType
    {
        /// <summary>
        /// 网络未链接
        /// </summary>
        NetWorkError = 0,

        /// <summary>
        /// 无设备
        /// </summary>
        NoDevice = 1,
    }
}
