/*
 * Wraps an action as a WPF command. Execute checks CanExecute, sets the running flag, runs the
 * action and clears the flag in finally. With single execution, a re-entrant call made while the
 * action runs is skipped, and the flag is cleared even when the action throws.
 */
using System;
using System.Windows.Input;

namespace Mvvm.Common.Commands
{
    /// <summary>
    /// Command over an action. With isSingleExecute a command cannot run again while its action is
    /// still running.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly bool _isSingleExecute;
        private bool _isExecuting;

        /// <summary>
        /// Handlers are dropped, so bound controls are never told that CanExecute has changed.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public DelegateCommand(Action execute) : this(execute, true)
        {
        }

        public DelegateCommand(Action execute, bool isSingleExecute)
        {
            _execute = execute;
            _isSingleExecute = isSingleExecute;
        }

        public bool CanExecute(object parameter)
        {
            return !(_isSingleExecute && _isExecuting);
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;
            _isExecuting = true;
            try
            {
                _execute();
            }
            finally
            {
                _isExecuting = false;
            }
        }
    }
}
