/*
 * Backs the tray icon. One command reopens the main window through the OpenWindow delegate set by
 * the view layer, passing the shared MainViewModel. The other command ends the process.
 */
using System;
using System.Windows.Input;
using Mvvm.Common;
using Mvvm.Common.Commands;
using QualaRa.Common;

namespace QualaRa.ViewModel
{
    public class NotifyIconViewModel:ViewModelBase,IOpenWindow
    {
        private MainViewModel _mainModel;

        public ICommand ShowWindowCommand { get; set; }


        public ICommand ExitApplicationCommand { get; set; }


        public NotifyIconViewModel(
            MainViewModel mainModel)
        {
            _mainModel = mainModel;
        }


        public OpenWindowRequest OpenWindow { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            ShowWindowCommand=new DelegateCommand(ShowWindow);
            ExitApplicationCommand = new DelegateCommand(Exit);
        }

        private void Exit()
        {
            // Ends the whole process with exit code 0 at once, so the background loops started by
            // MainViewModel stop with it.
            Environment.Exit(0);
        }

        private void ShowWindow()
        {
            // The null-conditional call does nothing if no view has set OpenWindow yet.
            this.OpenWindow?.Invoke(nameof(MainViewModel),_mainModel);
        }
    }
}
