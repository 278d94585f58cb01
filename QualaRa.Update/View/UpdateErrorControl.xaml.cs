/*
 * Code-behind for UpdateErrorControl, a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace QualaRa.Update.View
{
    /// <summary>
    /// UpdateErrorControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateErrorControl : UserControl
    {
        public UpdateErrorControl()
        {
            InitializeComponent();
        }
    }
}
