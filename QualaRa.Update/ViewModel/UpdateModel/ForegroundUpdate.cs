/*
 * Runs the update with the user in view. After querying the server, it either opens the update
 * window or, when nothing needs showing, downloads the package quietly, records it as cached and
 * shuts down. The window opens in one of two states, chosen by the checks below.
 */
using Log.Common;
using System;
using System.IO;
using QualaRa.Update.Extensions;
using QualaRa.Update.Model;

namespace QualaRa.Update.ViewModel.UpdateModel
{
    /// <summary>
    /// 前台更新
    /// </summary>
    internal class ForegroundUpdate : AbstractUpdate
    {
        public ForegroundUpdate(UpdateConfigInfo configInfo, ProductVersionInfo versionInfo, ILog log) : base(configInfo, versionInfo, log)
        {
        }

        /// <summary>
        /// 开始更新
        /// </summary>
        public async override void StartCheckUpdate()
        {
            try
            {
                //获取更新文件信息
                ResponseBase<UpdateFileInfo> updateFileInfos = await GetUpdateFileInfo();
                if (updateFileInfos == null || updateFileInfos.Status != 0 || updateFileInfos.Result == null)
                {
                    ShutDown();
                    return;
                }
                var info = updateFileInfos.Result;
                string downloadPath = GetUpdateFilePath(info);

                #region 已经有缓存文件
       
                //已经有缓存文件
                if (File.Exists(downloadPath) && _versionInfo.CacheVersion == info.NewesProVersionCode)
                {
                    //直接打开界面进入解压
                    var model = GetUpdateViewModel();
                    model.SetUpdateFileInfo(UpdateModelStatus.UnZipFile, info);
                    OpenUpdateView(model);
                    return;
                }
                #endregion

                #region 当前是强制更新
                //判断是否强制更新
                if (info.GetIsMustUpdate())
                {
                    var model = GetUpdateViewModel();
                    model.SetUpdateFileInfo(UpdateModelStatus.UpdateHint, info);
                    OpenUpdateView(model);
                    return;
                }
                #endregion

                #region 下载更新文件
              
                // Only an optional update reaches this point; the package is fetched and cached
                // without showing the window.
                await DownloadUpdateFile(info);

                //如果下载文件不存在
                if(string.IsNullOrEmpty(downloadPath) || !File.Exists(downloadPath))
                {
                    ShutDown();
                    return;
                }
                #endregion

                #region 保存解压缩完成的信息
           
                _versionInfo.CacheVersion = info.NewesProVersionCode;
                _versionInfo.CacheUpdateFileId = info.AttachmentId;
                SaveVersionInfo(_versionInfo);
                ShutDown();
                #endregion

            }
            catch (Exception ex)
            {
                _log.Error(ex);
                ShutDown();
            }
        }
    }
}
