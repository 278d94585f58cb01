/*
 * Shows a standard WPF message box owned by the given window. The button label arguments are
 * accepted but not passed on, so the box shows its own OK and Cancel captions.
 */
using System.Windows;

namespace Mvvm.Common.WindowExtensions
{
    public class DefaultShowDialog : IShowDialog
    {
        public bool ShowDialog(Window window, string message, string caption, string okButtonStr)
        {
            return MessageBox.Show(window, message, caption, MessageBoxButton.OK) == MessageBoxResult.OK;
        }

        public bool? ShowDialogResult(Window window, string message, string caption, string okButtonStr, string cancelButtonStr)
        {
            var result = MessageBox.Show(window, message, caption, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK);

            switch (result)
            {
                case MessageBoxResult.OK: return true;
                case MessageBoxResult.Cancel: return false;
            }

            // Any result other than OK or Cancel yields null.
            return null;
        }
    }
}
