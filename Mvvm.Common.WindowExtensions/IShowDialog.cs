/*
 * Abstracts owner-bound message dialogs: one offering only OK, one returning true, false or null.
 */
using System.Windows;

namespace Mvvm.Common.WindowExtensions
{
    public interface IShowDialog
    {
        bool ShowDialog(Window window, string message, string caption, string okButtonStr);

        bool? ShowDialogResult(Window window, string message, string caption, string okButtonStr, string cancelButtonStr);
    }
}
