/*
 * Turns starting at logon on or off through a value in the current user's Run key that holds the
 * quoted path of the running program. Reading counts as on only when the stored text equals that
 * command exactly.
 */
using System;
using Microsoft.Win32;

namespace QualaRa.Common
{
    /// <summary>
    /// Start with Windows through the current user's Run key; throws where there is no registry.
    /// </summary>
    public static class AutoStartHelper
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ValueName = "QualaRa";

        public static bool GetIsAutoStart()
        {
            using var key = Registry.CurrentUser.OpenSubKey(RunKey);
            return key?.GetValue(ValueName) is string value && value == Command;
        }

        public static void SetAutoStart(bool isAutoStart)
        {
            using var key = Registry.CurrentUser.CreateSubKey(RunKey);
            if (isAutoStart)
                key.SetValue(ValueName, Command);
            else
                key.DeleteValue(ValueName, false);
        }

        /// <summary>
        /// The quotes keep a path with spaces as one command.
        /// </summary>
        private static string Command => "\"" + Environment.ProcessPath + "\"";
    }
}
