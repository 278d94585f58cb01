/*
 * Drives the update window through its pages. SetUpdateFileInfo must come first, as it stores the
 * offered release that both commands and the install read. Download reports into Progress, records
 * the package in the version info and moves to the install page. Install stops the main program,
 * unpacks the cached package into a fresh staging folder off the UI thread, starts the updater
 * found there and shuts this one down; any failure shows the error page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Input;
using Log.Common;
using Mvvm.Common;
using Mvvm.Common.Commands;
using QualaRa.Update.Extensions;
using QualaRa.Update.Model;

namespace QualaRa.Update.ViewModel.UpdateModel
{
    /// <summary>
    /// The update window: hint → download → install, or an error page whose retry downloads
    /// again.
    /// </summary>
    public class UpdateViewModel : ViewModelBase
    {
        private readonly UpdateConfigInfo _configInfo;
        private readonly ProductVersionInfo _versionInfo;
        private readonly ILog _log;
        private UpdateFileInfo _info;

        private UpdateModelStatus _status;

        public UpdateModelStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        private string _newVersion;

        public string NewVersion
        {
            get => _newVersion;
            set => SetProperty(ref _newVersion, value);
        }

        private double _progress;

        public double Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public ICommand UpdateCommand { get; set; }

        public ICommand RetryCommand { get; set; }

        public UpdateViewModel(UpdateConfigInfo configInfo, ProductVersionInfo versionInfo, ILog log)
        {
            _configInfo = configInfo;
            _versionInfo = versionInfo;
            _log = log;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Both commands run Download, so a retry from the error page repeats the whole
            // download.
            UpdateCommand = new DelegateCommand(Download);
            RetryCommand = new DelegateCommand(Download);
        }

        /// <summary>
        /// UnZipFile starts the install at once; the package must already be in the cache.
        /// </summary>
        public void SetUpdateFileInfo(UpdateModelStatus status, UpdateFileInfo info)
        {
            _info = info;
            NewVersion = info.NewesProVersionCode;
            Status = status;
            if (status == UpdateModelStatus.UnZipFile)
                Install();
        }

        /// <summary>
        /// Downloads into the cache and records it as the background update does, then installs.
        /// </summary>
        private async void Download()
        {
            Status = UpdateModelStatus.DownloadFile;
            Progress = 0;
            // On a false result nothing is recorded and the error page is shown; a retry then
            // starts again from 0.
            if (!await _configInfo.DownloadFile(_info, value => Progress = value))
            {
                Status = UpdateModelStatus.UpdateError;
                return;
            }
            // Saved before the install starts, so the record stays even when the install below
            // fails.
            _versionInfo.CacheVersion = _info.NewesProVersionCode;
            _versionInfo.CacheUpdateFileId = _info.AttachmentId;
            UpdateExtensions.SaveVersionInfo(_versionInfo);
            Status = UpdateModelStatus.UnZipFile;
            Install();
        }

        /// <summary>
        /// Closes the main program, extracts the package into the staging folder and hands over to
        /// the staged updater, which copies it into place.
        /// </summary>
        private async void Install()
        {
            try
            {
                // GetProcessesByName wants the name without its extension; each match gets up to
                // 10 seconds to exit.
                foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(_configInfo.MainProgramName)))
                {
                    process.Kill();
                    process.WaitForExit(10000);
                }
                var stagingFolder = Path.Combine(UpdateExtensions.BaseDirectory, UpdateExtensions.StagingFolderName);
                await Task.Run(() =>
                {
                    // ExtractToDirectory without an overwrite flag throws on existing files, so an
                    // earlier attempt's folder is removed first.
                    if (Directory.Exists(stagingFolder))
                        Directory.Delete(stagingFolder, true);
                    ZipFile.ExtractToDirectory(_info.GetDownloadUploadFilePath(), stagingFolder);
                });
                // The staged updater bears the running exe's file name, so the package must
                // contain the updater itself.
                var stagedUpdater = Path.Combine(stagingFolder, Path.GetFileName(Environment.ProcessPath));
                Process.Start(new ProcessStartInfo(stagedUpdater, UpdateExtensions.SelfUpdateArg) { UseShellExecute = false, WorkingDirectory = stagingFolder });
                UpdateExtensions.ShutDown();
            }
            catch (Exception e)
            {
                // Install is async void, so its failures surface only here, in the log and on the
                // error page.
                _log.Error("安装更新失败", e);
                Status = UpdateModelStatus.UpdateError;
            }
        }
    }
}
