/*
 * Modal message window with a draggable "BrTitle" element and a "BtnClose" close button, opened
 * through DefaultShowDialog.
 */
using System.Windows;
using Mvvm.Common.WindowExtensions;

namespace QualaRa.View.Dialog
{
    /// <summary>
    /// Interaction logic for DefaultDialogView.xaml
    /// </summary>
    public partial class DefaultDialogView : Window
    {
        public DefaultDialogView()
        {
            InitializeComponent();
            this.RegisterDrag<DefaultDialogView>("BrTitle").RegisterCloseButton<DefaultDialogView>("BtnClose");
        }

        public bool ShowDialog(Window window, string message, string? caption, string? okButtonStr)
        {
            // A non-null window becomes the owner, so the dialog is centered over it.
            if (window != null)
            {
                Owner = window;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            this.Title = caption;
            this.TbMessage.Text = message;
            this.BtnOk.Content = okButtonStr;

            // The call blocks until the window closes. The method then returns true however the
            // window was closed.
            ShowDialog();
            return true;
        }
    }
}
