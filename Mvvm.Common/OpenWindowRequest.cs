namespace Mvvm.Common
{
    /// <summary>
    /// Handler that opens the window named by targetName for the view model.
    /// </summary>
    public delegate void OpenWindowRequest(string targetName, ViewModelBase viewModel);

    /// <summary>
    /// A view model that asks its view to open child windows.
    /// </summary>
    public interface IOpenWindow
    {
        OpenWindowRequest OpenWindow { get; set; }
    }
}
