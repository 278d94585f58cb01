/*
 * Shared base for the update flows, holding the update configuration, the running product's
 * version record and a log. Subclasses drive the work from StartCheckUpdate. They first call
 * GetUpdateFileInfo to learn the newest update for the running version, then use the file helpers
 * to find or download the package. Each flow ends either by opening the update view through the
 * OpenWindow delegate or by saving the version record and calling ShutDown.
 */
using Log.Common;
using Mvvm.Common;
using System;
using QualaRa.Update.Extensions;
using QualaRa.Update.Model;
using CommonServiceLocator;
using System.Threading.Tasks;
using QualaRa.Update.Common;

namespace QualaRa.Update.ViewModel.UpdateModel
{
    /// <summary>
    /// 通用更新部分
    /// </summary>
    internal abstract class AbstractUpdate : IOpenWindow
    {
        protected UpdateConfigInfo _configInfo;
        /// <summary>
        /// Version record of the running product; its Version selects the update query, and
        /// subclasses write cache fields into it before saving it.
        /// </summary>
        protected ProductVersionInfo _versionInfo;
        protected ILog _log;
        protected string[] _args;

        public abstract void StartCheckUpdate();

        public AbstractUpdate(UpdateConfigInfo configInfo, ProductVersionInfo versionInfo, ILog log)
        {
            _configInfo = configInfo;
            _versionInfo = versionInfo;
            _log = log;
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="args"></param>
        public void SetArgs(string[] args)
        {
            _args = args;
        }

        /// <summary>
        /// Builds the query URL from the current version, fetches the reply as text, logs it raw
        /// and parses it as JSON. Any exception is logged and turned into null, so callers must
        /// check for null before reading Status or Result.
        /// </summary>
        protected async Task<ResponseBase<UpdateFileInfo>> GetUpdateFileInfo()
        {
            try
            {
                string url = _configInfo.GetUpdateInfoUrl(_versionInfo.Version);
                string result = await WebRequestHelper.QueryStrGetWebService(url, null);
                _log.Info("获取更新信息:\r\n" + result);
                return result.JsonFromString<ResponseBase<UpdateFileInfo>>();
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                return null;
            }
        }


        #region 界面操作

        /// <summary>
        /// Must be set by the host before OpenUpdateView is used; while it is null, OpenUpdateView
        /// does nothing.
        /// </summary>
        public OpenWindowRequest OpenWindow { get; set; }

        protected UpdateViewModel GetUpdateViewModel()
        {
            return ServiceLocator.Current.GetInstance<UpdateViewModel>();
        }

        #endregion

        #region 文件操作

        protected string GetUpdateFilePath(UpdateFileInfo info)
        {
            return info.GetDownloadUploadFilePath();
        }

        protected Task<bool> DownloadUpdateFile(UpdateFileInfo info)
        {
            return _configInfo.DownloadFile(info, null);
        }
        #endregion

        #region 打开界面

        /// <summary>
        /// 打开更新模块界面
        /// </summary>
        /// <param name="updateModel"></param>
        protected void OpenUpdateView(UpdateViewModel updateModel) 
        {
            OpenWindow?.Invoke("UpdateViewModel", updateModel);
        }
        #endregion

        /// <summary>
        /// 保存当前程序所处版本信息
        /// </summary>
        public void SaveVersionInfo(ProductVersionInfo versionInfo)
        {
            UpdateExtensions.SaveVersionInfo(versionInfo);
        }

        /// <summary>
        /// 关闭更新程序
        /// </summary>
        protected void ShutDown()
        {
            UpdateExtensions.ShutDown();
        }
    }
}
