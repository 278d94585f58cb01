using System.Windows.Controls;

namespace QualaRa.View.Regist
{
    /// <summary>
    /// Interaction logic for RegistSuccessControl.xaml
    /// </summary>
    public partial class RegistSuccessControl : UserControl
    {
        /// <summary>
        /// All content and bindings come from the XAML.
        /// </summary>
        public RegistSuccessControl()
        {
            InitializeComponent();
        }
    }
}
