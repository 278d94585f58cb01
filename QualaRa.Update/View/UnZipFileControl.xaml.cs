/*
 * Code-behind for UnZipFileControl, a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace QualaRa.Update.View
{
    /// <summary>
    /// UnZipFileControl.xaml 的交互逻辑
    /// </summary>
    public partial class UnZipFileControl : UserControl
    {
        public UnZipFileControl()
        {
            InitializeComponent();
        }
    }
}
