using System.Windows;

namespace QualaRa.View
{
    /// <summary>
    /// Interaction logic for CancelShutDownHintView.xaml
    /// </summary>
    public partial class CancelShutDownHintView : Window
    {
        /// <summary>
        /// StartNotifyIcon keeps one instance and wires its drag and close controls.
        /// </summary>
        public CancelShutDownHintView()
        {
            InitializeComponent();
        }
    }
}
