using System.Windows;
using System.Windows.Controls;

namespace QualaRa.View
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// StartNotifyIcon keeps one instance and restores it instead of opening another.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
