/*
 * Code-behind for DownloadFileControl, a user control whose constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;

namespace QualaRa.Update.View
{
    /// <summary>
    /// DownloadFileControl.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadFileControl : UserControl
    {
        public DownloadFileControl()
        {
            InitializeComponent();
        }
    }
}
