using System.Windows.Controls;

namespace QualaRa.View.Regist
{
    /// <summary>
    /// Interaction logic for SearchSnControl.xaml
    /// </summary>
    public partial class SearchSnControl : UserControl
    {
        /// <summary>
        /// All content and bindings come from the XAML.
        /// </summary>
        public SearchSnControl()
        {
            InitializeComponent();
        }
    }
}
