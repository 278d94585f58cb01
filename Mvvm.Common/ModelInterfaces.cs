namespace Mvvm.Common
{
    /// <summary>
    /// Called when the window of the view model has loaded.
    /// </summary>
    public interface IModelLoaded
    {
        void Loaded();
    }

    /// <summary>
    /// The view model closes its window through CloseModel.
    /// </summary>
    public interface IModelClose
    {
        CloseModel CloseModel { get; }
    }

    /// <summary>
    /// Called after the window of the view model has closed.
    /// </summary>
    public interface IModelCloseCompleted
    {
        void CloseCompleted();
    }

    /// <summary>
    /// The view model shows message boxes over its window through DialogModel.
    /// </summary>
    public interface IModelDialog
    {
        DialogModel DialogModel { get; }
    }
}
