using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using Log.Common;
using QualaRa.Common.Json;
using QualaRa.Update.Model;

namespace QualaRa.Update.Extensions
{
    /// <summary>
    /// Run by the staged copy of the updater: its folder is the install folder's staging folder.
    /// </summary>
    public static class SelfUpdateExtensions
    {
        public static void SelfUpdate()
        {
            var log = ServiceLocator.Current.GetInstance<ILog>();
            try
            {
                var stagingFolder = UpdateExtensions.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                var installFolder = Path.GetDirectoryName(stagingFolder);
                WaitForOldUpdater();
                InstallStagedFiles(stagingFolder, installFolder);
                var configInfo = JsonExtensions.JsonFromFile<UpdateConfigInfo>(Path.Combine(installFolder, UpdateExtensions.ConfigFileName));
                Process.Start(new ProcessStartInfo(Path.Combine(installFolder, configInfo.MainProgramName)) { UseShellExecute = false, WorkingDirectory = installFolder });
                log.Info("更新完成");
            }
            catch (Exception e)
            {
                log.Error("自更新失败", e);
            }
        }

        /// <summary>
        /// The updater that started this copy holds files in the install folder until it exits.
        /// </summary>
        private static void WaitForOldUpdater()
        {
            using var current = Process.GetCurrentProcess();
            foreach (var process in Process.GetProcessesByName(current.ProcessName).Where(m => m.Id != current.Id))
            {
                process.WaitForExit(30000);
                process.Dispose();
            }
        }

        /// <summary>
        /// Copies every staged file over the install folder, then records the cached version as
        /// the installed one, with the cache fields cleared.
        /// </summary>
        internal static void InstallStagedFiles(string stagingFolder, string installFolder)
        {
            var versionPath = Path.Combine(installFolder, UpdateExtensions.VersionFileName);
            var versionInfo = JsonExtensions.JsonFromFile<ProductVersionInfo>(versionPath);
            foreach (var file in Directory.GetFiles(stagingFolder, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(installFolder, Path.GetRelativePath(stagingFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            versionInfo.Version = versionInfo.CacheVersion;
            versionInfo.CacheVersion = null;
            versionInfo.CacheUpdateFileId = null;
            versionInfo.JsonToFile(versionPath);
        }
    }
}
