/*
 * Code-behind for the RegistingControl user control. The constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace QualaRa.View.Regist
{
    /// <summary>
    /// RegistingControl.xaml 的交互逻辑
    /// </summary>
    public partial class RegistingControl : UserControl
    {
        public RegistingControl()
        {
            InitializeComponent();
        }
    }
}
