using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using QualaRa.Common.Json;
using QualaRa.Model.Config;
using QualaRa.PlatformServer;
using Xunit;

namespace QualaRa.Tests
{
    /// <summary>
    /// Points the application data folder, where ConfigService keeps config.ini and
    /// TaskInfo.json, at a temp folder for the whole test run.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "qualara-tests-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(ConfigHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        }

        /// <summary>
        /// Removes config.ini and TaskInfo.json.
        /// </summary>
        public static void ResetConfig()
        {
            var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElleTia");
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        /// <summary>
        /// Plugs in the dongle stand-in's key with this serial; null unplugs it.
        /// </summary>
        public static void PlugKey(string sn)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "secretdog.sn");
            if (sn == null)
                File.Delete(file);
            else
                File.WriteAllText(file, sn);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The stand-in server and its broker on free ports, with its shipped data or the given folder.
        /// </summary>
        public static StandInServer StartServer(out int port, string dataFolder = null)
        {
            return StartServer(out port, out _, dataFolder);
        }

        public static StandInServer StartServer(out int port, out int mqttPort, string dataFolder = null)
        {
            port = FreePort();
            mqttPort = FreePort();
            return new StandInServer(port, dataFolder ?? Path.Combine(AppContext.BaseDirectory, "data"), mqttPort);
        }

        /// <summary>
        /// The main program's appsettings.json with serviceUrl pointed at this port.
        /// </summary>
        public static AppSettingInfo Settings(int port)
        {
            var settings = JsonExtensions.JsonFromFile<AppSettingInfo>(Path.Combine(AppContext.BaseDirectory, "appsettings.json"));
            settings.ServiceUrl = $"http://127.0.0.1:{port}/";
            return settings;
        }

        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }
    }

    /// <summary>
    /// Tests that share the config folder or the process-wide cache run one after another.
    /// </summary>
    [CollectionDefinition(Name)]
    public class AppStateCollection
    {
        public const string Name = "App state";
    }
}
