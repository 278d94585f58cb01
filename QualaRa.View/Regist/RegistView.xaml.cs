/*
 * Code-behind for RegistView that only loads its XAML. StartProcedure shows it modally, then
 * checks RegistViewModel.Status.
 */
using System.Windows;
using System.Windows.Controls;
using QualaRa.Model.EnumDir;

namespace QualaRa.View.Regist
{
    /// <summary>
    /// Interaction logic for RegistView.xaml
    /// </summary>
    public partial class RegistView : Window
    {
        public RegistView()
        {
            InitializeComponent();
        }
    }
}
