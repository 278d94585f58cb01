using System;
using System.IO;
using System.Runtime.CompilerServices;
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
