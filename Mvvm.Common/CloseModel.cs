using System;

namespace Mvvm.Common
{
    /// <summary>
    /// Lets a view model close its window; the window attaches CloseAction when it is registered.
    /// </summary>
    public class CloseModel
    {
        public Action CloseAction { get; set; }

        /// <summary>
        /// Does nothing while no window is attached.
        /// </summary>
        public void Close()
        {
            CloseAction?.Invoke();
        }
    }
}
