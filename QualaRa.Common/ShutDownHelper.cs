using System.Diagnostics;

namespace QualaRa.Common
{
    public static class ShutDownHelper
    {
        /// <summary>
        /// Shuts the computer down at once.
        /// </summary>
        public static void ShutDownComputer()
        {
            Process.Start(new ProcessStartInfo("shutdown.exe", "-s -t 0") { UseShellExecute = false, CreateNoWindow = true });
        }
    }
}
