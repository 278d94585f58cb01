/*
 * Holds the updater's file and folder names, reads its mode from the first command-line argument,
 * builds platform URLs from UpdateUrl, and downloads update packages into the cache folder beside
 * the updater. DownloadFile streams into a ".part" file and gives it the final name only after the
 * body has been read to its end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Log.Common;
using QualaRa.Common.Json;
using QualaRa.Update.Common;
using QualaRa.Update.Model;

namespace QualaRa.Update.Extensions
{
    public static class UpdateExtensions
    {
        public const string ConfigFileName = "updateConfig.json";
        public const string VersionFileName = "versionInfo.json";
        public const string CacheFolderName = "UpdateCache";
        public const string StagingFolderName = "UpdateTemp";

        /// <summary>
        /// The argument the updater passes to its staged copy.
        /// </summary>
        public const string SelfUpdateArg = "selfupdate";

        /// <summary>
        /// "0" is the main program's background check.
        /// </summary>
        public const string BackgroundUpdateArg = "0";

        /// <summary>
        /// This is the folder of the running updater, which for the staged copy is the staging
        /// folder, so every path here follows whichever copy is running.
        /// </summary>
        public static string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        public static bool GetIsSelfUpdate(this string[] args)
        {
            // Only the first argument counts; an empty array gives null and so matches neither
            // mode.
            return args.FirstOrDefault() == SelfUpdateArg;
        }

        public static bool GetIsBackgroundUpdate(this string[] args)
        {
            return args.FirstOrDefault() == BackgroundUpdateArg;
        }

        public static T JsonFromString<T>(this string json)
        {
            return JsonExtensions.JsonFromString<T>(json);
        }

        public static string GetUpdateInfoUrl(this UpdateConfigInfo configInfo, string version)
        {
            // UpdateUrl is joined without a separator, so it must end in '/'. A null version is
            // sent as an empty value, giving "version=".
            return configInfo.UpdateUrl + "api/update/info?version=" + Uri.EscapeDataString(version ?? "");
        }

        public static bool GetIsMustUpdate(this UpdateFileInfo info)
        {
            // Only 1 marks a forced update; any other value counts as optional.
            return info.IsMustUpdate == 1;
        }

        /// <summary>
        /// The package's place in the cache folder beside the updater.
        /// </summary>
        public static string GetDownloadUploadFilePath(this UpdateFileInfo info)
        {
            return Path.Combine(BaseDirectory, CacheFolderName, info.AttachmentId + ".zip");
        }

        /// <summary>
        /// Downloads the package into the cache, reporting progress from 0 to 100; a failure is
        /// logged, leaves no file and gives false.
        /// </summary>
        public static async Task<bool> DownloadFile(this UpdateConfigInfo configInfo, UpdateFileInfo info, Action<double> progress)
        {
            var filePath = info.GetDownloadUploadFilePath();
            // The body goes to a ".part" file beside the final one, so an interrupted transfer
            // never leaves a partial package under the final name.
            var partPath = filePath + ".part";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                var url = configInfo.UpdateUrl + "api/update/download?attachmentId=" + Uri.EscapeDataString(info.AttachmentId);
                using (var response = await WebRequestHelper.Client.GetAsync(url, System.Net.Http.HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    // Without a Content-Length, length is null and no progress is reported until
                    // the final 100.
                    var length = response.Content.Headers.ContentLength;
                    using var source = await response.Content.ReadAsStreamAsync();
                    using var target = File.Create(partPath);
                    var buffer = new byte[81920];
                    long done = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer)) > 0)
                    {
                        await target.WriteAsync(buffer.AsMemory(0, read));
                        done += read;
                        // For example, 40960 bytes done of 81920 reports 50.
                        if (length > 0)
                            progress?.Invoke(done * 100.0 / length.Value);
                    }
                }
                // The move overwrites an older package with the same id. It runs after the streams
                // above are disposed, so the part file is no longer open.
                File.Move(partPath, filePath, true);
                progress?.Invoke(100);
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Error(e, true);
                File.Delete(partPath);
                return false;
            }
        }

        /// <summary>
        /// Writes versionInfo.json beside the updater.
        /// </summary>
        public static void SaveVersionInfo(ProductVersionInfo versionInfo)
        {
            versionInfo.JsonToFile(Path.Combine(BaseDirectory, VersionFileName));
        }

        /// <summary>
        /// Ends the updater's WPF application.
        /// </summary>
        public static void ShutDown()
        {
            // Shutdown is marshalled to the UI thread, so this can be called from a background
            // thread, for example after an await.
            Application.Current.Dispatcher.Invoke(() => Application.Current.Shutdown());
        }
    }
}
