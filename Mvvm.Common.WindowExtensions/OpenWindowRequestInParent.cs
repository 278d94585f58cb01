/*
 * Callback asking to open a named view model's window under a parent.
 */
using System.Windows;

namespace Mvvm.Common.WindowExtensions
{
    public delegate void OpenWindowRequestInParent(string targetName, ViewModelBase viewModel, Window parentWindow);
}
