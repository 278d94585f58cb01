/*
 * Implements IShowDialog. ShowDialog opens a new DefaultDialogView on each call, while
 * ShowDialogResult is passed unchanged to the Mvvm.Common DefaultShowDialog.
 */
using System.Windows;
using Mvvm.Common.WindowExtensions;

namespace QualaRa.View.Dialog
{
    public class DefaultShowDialog : IShowDialog
    {
        public bool ShowDialog(Window? window, string message, string? caption, string? okButtonStr)
        {
            return new DefaultDialogView().ShowDialog(window, message, caption, okButtonStr);
        }

        public bool? ShowDialogResult(Window? window, string message, string? caption, string? okButtonStr, string? cancelButtonStr)
        {
            return new Mvvm.Common.WindowExtensions.DefaultShowDialog().ShowDialogResult(window, message, caption, okButtonStr, cancelButtonStr);
        }
    }
}
