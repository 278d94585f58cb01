/*
 * Code-behind for UpdateHintControl, a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace QualaRa.Update.View
{
    /// <summary>
    /// UpdateHintControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateHintControl : UserControl
    {
        public UpdateHintControl()
        {
            InitializeComponent();
        }
    }
}
