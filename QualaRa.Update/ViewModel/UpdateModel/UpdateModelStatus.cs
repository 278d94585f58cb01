namespace QualaRa.Update.ViewModel.UpdateModel
{
    /// <summary>
    /// The page the update window shows.
    /// </summary>
    public enum UpdateModelStatus
    {
        /// <summary>
        /// 提示更新
        /// </summary>
        UpdateHint = 0,

        /// <summary>
        /// 下载更新文件
        /// </summary>
        DownloadFile = 1,

        /// <summary>
        /// 解压安装
        /// </summary>
        UnZipFile = 2,

        /// <summary>
        /// 更新失败
        /// </summary>
        UpdateError = 3,
    }
}
