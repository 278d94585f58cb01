/*
 * Tests the updater's shared steps. The first is choosing a mode from the command-line arguments.
 * The others are asking a local server for the newest release above a version, downloading that
 * release into UpdateCache, recording it in the version file, and copying staged files over an
 * install folder. ProbeUpdate exposes the protected steps of AbstractUpdate. ReleasesFolder
 * supplies the server's data, and Probe builds each probe from the library's Autofac container
 * after setting the URL and current version.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Autofac;
using Log.Common;
using Newtonsoft.Json.Linq;
using QualaRa.Common.Json;
using QualaRa.Update.Extensions;
using QualaRa.Update.Model;
using QualaRa.Update.ViewModel.UpdateModel;
using Xunit;

namespace QualaRa.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Reaches the update steps that both flows share, without their ShutDown.
        /// </summary>
        private class ProbeUpdate : AbstractUpdate
        {
            public ProbeUpdate(UpdateConfigInfo configInfo, ProductVersionInfo versionInfo, ILog log) : base(configInfo, versionInfo, log)
            {
            }

            /// <summary>
            /// Left empty so that no update flow starts on its own; tests call only the steps
            /// exposed below.
            /// </summary>
            public override void StartCheckUpdate()
            {
            }

            /// <summary>
            /// These members forward to the protected base steps, so tests can call them directly.
            /// </summary>
            public Task<ResponseBase<UpdateFileInfo>> Info() => GetUpdateFileInfo();

            public Task<bool> Download(UpdateFileInfo info) => DownloadUpdateFile(info);

            public string CachePath(UpdateFileInfo info) => GetUpdateFilePath(info);

            /// <summary>
            /// Exposes the protected version info so a test can fill in the cache fields and save
            /// them.
            /// </summary>
            public ProductVersionInfo VersionInfo => _versionInfo;
        }

        /// <summary>
        /// Each call makes a new temp folder with two release zips whose single entries hold
        /// different text, so a byte comparison ties a download to one release. server.json marks
        /// only 1.1.0 as a required update.
        /// </summary>
        private static string ReleasesFolder()
        {
            var folder = Directory.CreateTempSubdirectory("qualara-releases").FullName;
            foreach (var version in new[] { "1.0.1", "1.1.0" })
            {
                // The writer is disposed before the archive because using-variables dispose in
                // reverse order. Its text is therefore flushed into the entry before the zip is
                // closed at the end of each iteration.
                using var zip = ZipFile.Open(Path.Combine(folder, version + ".zip"), ZipArchiveMode.Create);
                using var writer = new StreamWriter(zip.CreateEntry("QualaRa.View.dll").Open());
                writer.Write("release " + version);
            }
            new JObject
            {
                ["releases"] = new JArray(
                    new JObject { ["version"] = "1.0.1", ["attachmentId"] = "a101", ["isMustUpdate"] = 0, ["file"] = "1.0.1.zip" },
                    new JObject { ["version"] = "1.1.0", ["attachmentId"] = "a110", ["isMustUpdate"] = 1, ["file"] = "1.1.0.zip" }),
            }.JsonToFile(Path.Combine(folder, "server.json"));
            return folder;
        }

        private static ProbeUpdate Probe(int port, string version)
        {
            var container = BuilderExtensions.InitContainer(builder => builder.RegisterType<ProbeUpdate>());
            // The URL and version are set before ProbeUpdate is resolved, so the probe is built
            // with them already in place.
            container.Resolve<UpdateConfigInfo>().UpdateUrl = $"http://127.0.0.1:{port}/";
            container.Resolve<ProductVersionInfo>().Version = version;
            return container.Resolve<ProbeUpdate>();
        }

        [Fact]
        public void Args_ChooseSelfUpdateOrBackground()
        {
            // "selfupdate" selects self-update and "0" selects background update; no arguments
            // selects neither.
            Assert.True(new[] { "selfupdate" }.GetIsSelfUpdate());
            Assert.True(new[] { "0" }.GetIsBackgroundUpdate());
            Assert.False(new string[0].GetIsSelfUpdate());
            Assert.False(new string[0].GetIsBackgroundUpdate());
        }

        [Fact]
        public async Task UpdateInfo_GivesTheNewestReleaseAboveTheVersion_OrNone()
        {
            using var server = TestEnvironment.StartServer(out var port, ReleasesFolder());

            // From 1.0.0 both releases are newer, and the newest, 1.1.0, comes back with its
            // attachment id and its must-update flag.
            var newer = await Probe(port, "1.0.0").Info();
            Assert.Equal(0, newer.Status);
            Assert.Equal("1.1.0", newer.Result.NewesProVersionCode);
            Assert.Equal("a110", newer.Result.AttachmentId);
            Assert.True(newer.Result.GetIsMustUpdate());

            // When nothing is newer, the status is still 0 but the result is null.
            var none = await Probe(port, "1.1.0").Info();
            Assert.Equal(0, none.Status);
            Assert.Null(none.Result);

            // With no server on the port, Info returns null instead of throwing.
            Assert.Null(await Probe(TestEnvironment.FreePort(), "1.0.0").Info());
        }

        [Fact]
        public async Task Download_LandsInTheCache_AndTheVersionFileRecordsIt()
        {
            var folder = ReleasesFolder();
            using var server = TestEnvironment.StartServer(out var port, folder);
            // The shipped version file in the base directory is overwritten below, so its text is
            // kept to be restored in finally.
            var versionFile = Path.Combine(AppContext.BaseDirectory, UpdateExtensions.VersionFileName);
            var shipped = File.ReadAllText(versionFile);
            try
            {
                var probe = Probe(port, "1.0.0");
                var info = (await probe.Info()).Result;
                Assert.True(await probe.Download(info));
                // The cache file is named after the attachment id, not the version, so release
                // 1.1.0 lands as UpdateCache/a110.zip.
                Assert.Equal(Path.Combine(AppContext.BaseDirectory, "UpdateCache", "a110.zip"), probe.CachePath(info));
                Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "1.1.0.zip")), File.ReadAllBytes(probe.CachePath(info)));

                // As BackgroundUpdate records a finished download.
                probe.VersionInfo.CacheVersion = info.NewesProVersionCode;
                probe.VersionInfo.CacheUpdateFileId = info.AttachmentId;
                probe.SaveVersionInfo(probe.VersionInfo);
                var saved = JsonExtensions.JsonFromFile<ProductVersionInfo>(versionFile);
                // Version stays at 1.0.0 while the cache fields record the downloaded but not yet
                // installed release.
                Assert.Equal(("1.0.0", "1.1.0", "a110"), (saved.Version, saved.CacheVersion, saved.CacheUpdateFileId));

                var missing = new UpdateFileInfo { NewesProVersionCode = "9.9.9", AttachmentId = "none" };
                // An attachment the server does not list makes the download fail without leaving a
                // file in the cache.
                Assert.False(await probe.Download(missing));
                Assert.False(File.Exists(probe.CachePath(missing)));
            }
            finally
            {
                // Restores the shipped file and removes the cache, so later runs start from the
                // same state.
                File.WriteAllText(versionFile, shipped);
                Directory.Delete(Path.Combine(AppContext.BaseDirectory, "UpdateCache"), true);
            }
        }

        [Fact]
        public void SelfUpdate_CopiesTheStagedFilesOverTheInstallAndRecordsTheVersion()
        {
            var install = Directory.CreateTempSubdirectory("qualara-install").FullName;
            var staging = Path.Combine(install, UpdateExtensions.StagingFolderName);
            Directory.CreateDirectory(Path.Combine(staging, "sub"));
            File.WriteAllText(Path.Combine(install, "QualaRa.View.dll"), "old");
            File.WriteAllText(Path.Combine(install, "kept.txt"), "kept");
            File.WriteAllText(Path.Combine(staging, "QualaRa.View.dll"), "new");
            File.WriteAllText(Path.Combine(staging, "sub", "added.txt"), "added");
            new ProductVersionInfo { Version = "1.0.0", CacheVersion = "1.1.0", CacheUpdateFileId = "a110" }
                .JsonToFile(Path.Combine(install, UpdateExtensions.VersionFileName));

            // Staged files overwrite their install copies and nested folders are created, while
            // files with no staged copy stay in place.
            SelfUpdateExtensions.InstallStagedFiles(staging, install);

            Assert.Equal("new", File.ReadAllText(Path.Combine(install, "QualaRa.View.dll")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(install, "sub", "added.txt")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(install, "kept.txt")));
            var version = JsonExtensions.JsonFromFile<ProductVersionInfo>(Path.Combine(install, UpdateExtensions.VersionFileName));
            // The recorded version moves up to the cached one, and both cache fields are cleared
            // to null.
            Assert.Equal(("1.1.0", null, null), (version.Version, version.CacheVersion, version.CacheUpdateFileId));
        }
    }
}
