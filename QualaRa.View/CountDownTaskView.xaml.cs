/*
 * Code-behind for CountDownTaskView. It only loads its XAML, and StartNotifyIcon creates it, makes
 * it topmost and shows it.
 */
using System.Windows;
using Mvvm.Common;
using Mvvm.Common.WindowExtensions;
using QualaRa.ViewModel;

namespace QualaRa.View
{
    /// <summary>
    /// Interaction logic for CountDownTaskView.xaml
    /// </summary>
    public partial class CountDownTaskView : Window
    {
        public CountDownTaskView()
        {
            InitializeComponent();
        }
    }
}
