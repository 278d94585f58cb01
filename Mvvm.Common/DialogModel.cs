using System;

namespace Mvvm.Common
{
    /// <summary>
    /// Lets a view model show message boxes; the window attaches the two functions when it is
    /// registered.
    /// </summary>
    public class DialogModel
    {
        public Func<string, string, string, bool> ShowDialogFunc { get; set; }

        public Func<string, string, string, string, bool?> ShowDialogResultFunc { get; set; }

        /// <summary>
        /// Returns false while no window is attached.
        /// </summary>
        public bool ShowDialog(string message, string caption, string okButtonStr)
        {
            return ShowDialogFunc?.Invoke(message, caption, okButtonStr) ?? false;
        }

        /// <summary>
        /// Returns null while no window is attached, as for a dismissed box.
        /// </summary>
        public bool? ShowDialogResult(string message, string caption, string okButtonStr, string cancelButtonStr)
        {
            return ShowDialogResultFunc?.Invoke(message, caption, okButtonStr, cancelButtonStr);
        }
    }
}
