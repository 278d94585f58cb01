using System.Windows;
using System.Windows.Controls;

namespace QualaRa.View
{
    /// <summary>
    /// Interaction logic for DeviceErrorHintView.xaml
    /// </summary>
    public partial class DeviceErrorHintView : Window
    {
        /// <summary>
        /// Shown modally by StartProcedure, which reads the result after it closes.
        /// </summary>
        public DeviceErrorHintView()
        {
            InitializeComponent();
        }
    }
}
