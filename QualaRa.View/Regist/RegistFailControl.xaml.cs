using System.Windows.Controls;

namespace QualaRa.View.Regist
{
    /// <summary>
    /// Interaction logic for RegistFailControl.xaml
    /// </summary>
    public partial class RegistFailControl : UserControl
    {
        /// <summary>
        /// All content and bindings come from the XAML.
        /// </summary>
        public RegistFailControl()
        {
            InitializeComponent();
        }
    }
}
