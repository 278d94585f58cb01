/*
 * Opens and reuses windows on request from the tray and main view models. The constructor
 * registers OpenRequest with both NotifyIconViewModel and MainViewModel, and OpenRequest maps the
 * requested view model name to one of three windows. Each window is kept in a field while it is
 * open and cleared on Closed, so at most one of each exists at a time. Start binds the
 * "NotifyIcon" application resource to the notify view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Mvvm.Common;
using Mvvm.Common.WindowExtensions;
using QualaRa.ViewModel;

namespace QualaRa.View
{
    public class StartNotifyIcon
    {
        private Hardcodet.Wpf.TaskbarNotification.TaskbarIcon _notifyIcon;
        private readonly NotifyIconViewModel _notifyModel;
        private readonly MainViewModel _mainModel;
        /// <summary>
        /// Each field is null while its window is not open. The Closed handlers below reset it, so
        /// the next request builds a fresh window.
        /// </summary>
        private CancelShutDownHintView _shutDownHintView;
        private CountDownTaskView _countDownView;
        private MainView _mainView;

        public StartNotifyIcon(NotifyIconViewModel notifyModel, MainViewModel mainModel)
        {
            _notifyModel = notifyModel;
            _mainModel = mainModel;
            _notifyModel.RegisterOpenChildWindow(OpenRequest);
            _mainModel.RegisterOpenChildWindow(OpenRequest);
        }

        public async Task Start()
        {
            // FindResource throws if no "NotifyIcon" resource exists. Setting DataContext lets the
            // icon's bindings reach NotifyIconViewModel.
            _notifyIcon = (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)Application.Current.FindResource("NotifyIcon");
            _notifyIcon.DataContext = _notifyModel;
            _notifyModel.RegisterOpenChildWindow(OpenRequest);
        }

        void OpenRequest(string targetname, ViewModelBase viewModel)
        {
            // For example, a request named "CountDownTaskModel" opens CountDownTaskView, built
            // from the view model passed in.
            switch (targetname)
            {
                case nameof(MainViewModel):
                    OpenMainRequest(viewModel);
                    break;

                case nameof(CountDownTaskModel):
                    OpenCountDownView(viewModel);
                    break;

                case nameof(CancelShutDownHintViewModel):
                    OpenCancelTaskHintView(viewModel);
                    break;

                default:
                    // Any other name throws NotSupportedException carrying that name.
                    throw new NotSupportedException(targetname);
            }
        }

        private void OpenCancelTaskHintView(ViewModelBase viewModel)
        {
            // An existing window is restored from minimized and brought forward rather than
            // created again, and the view model passed in is then ignored.
            if (_shutDownHintView == null)
            {
                _shutDownHintView = viewModel.CreateWindow<CancelShutDownHintView>().RegisterDrag<CancelShutDownHintView>("BrTitle").RegisterCloseButton<CancelShutDownHintView>("BtnClose");
                _shutDownHintView.Closed += (sender, args) => _shutDownHintView = null;
            }
            else
            {
                _shutDownHintView.WindowState = WindowState.Normal;
            }

            _shutDownHintView.Show();
            _shutDownHintView.Activate();
        }

        private void OpenCountDownView(ViewModelBase viewModel)
        {
            if (_countDownView == null)
            {
                _countDownView = viewModel.CreateWindow<CountDownTaskView>()
                    .RegisterMinButton<CountDownTaskView>("BtnMin");
                _countDownView.Closed += (sender, args) => _countDownView = null;
                // Unlike the other two windows, this one gets only a minimize button, with no drag
                // or close wiring, and it is made topmost.
                TopMostExtensions.SetTopMost(_countDownView);
            }
            else
            {
                _countDownView.WindowState = WindowState.Normal;
            }

            _countDownView.Show();
            _countDownView.Activate();
        }

        private void OpenMainRequest(ViewModelBase viewModel)
        {
            if (_mainView == null)
            {
                _mainView = viewModel.CreateWindow<MainView>().RegisterDrag<MainView>("BrTitle").RegisterCloseButton<MainView>("BtnClose");
                _mainView.Closed += (sender, args) => _mainView = null;
            }
            else
            {
                _mainView.WindowState = WindowState.Normal;
            }

            _mainView.Show();
            _mainView.Activate();
        }
    }
}
