using System.Windows;
using System.Windows.Media;

namespace Mvvm.Common.WindowExtensions
{
    public static partial class WindowExtensions
    {
        /// <summary>
        /// Joins the view model's interfaces to the window: Loaded, Closed, closing and message
        /// boxes.
        /// </summary>
        private static void RegisterContext(Window window, ViewModelBase model)
        {
            if (model is IModelLoaded loaded)
                window.Loaded += (sender, args) => loaded.Loaded();

            if (model is IModelCloseCompleted closeCompleted)
                window.Closed += (sender, args) => closeCompleted.CloseCompleted();

            if (model is IModelClose close)
                close.CloseModel.CloseAction = () => window.Dispatcher.Invoke(window.Close);

            if (model is IModelDialog dialog)
            {
                dialog.DialogModel.ShowDialogFunc = window.ShowDialog;
                dialog.DialogModel.ShowDialogResultFunc = window.ShowDialogResult;
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree for an element of type T with the given Name.
        /// </summary>
        public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && child is FrameworkElement element && element.Name == name)
                    return found;
                var result = FindVisualChildByName<T>(child, name);
                if (result != null)
                    return result;
            }
            return null;
        }
    }
}
