namespace QualaRa.Model.EnumDir
{
    /// <summary>
    /// Cancel is 0, so an unset or default value reads as a cancelled connection.
    /// </summary>
    public enum DeviceErrorResult
    {
        /// <summary>
        /// 自动取消了设备连接
        /// </summary>
        Cancel = 0,

        /// <summary>
        /// 查询完毕
        /// </summary>
        Success = 1,

        /// <summary>
        /// 自动注册设备
        /// </summary>
        Register = 2,
    }
}
