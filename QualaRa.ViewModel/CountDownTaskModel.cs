/*
 * Backs the countdown window for the task closest to shutdown. MainViewModel's timer loop feeds it
 * through SetCurTask. That loop reads IsClose and IsLoad to decide whether to open or close the
 * window. Loaded and CloseCompleted, called by the window, keep those two flags in step. Both
 * commands close the window, and either cancel the task or shut down at once.
 */
using System.Windows.Input;
using Mvvm.Common;
using Mvvm.Common.Commands;

namespace QualaRa.ViewModel
{
    public class CountDownTaskModel : ViewModelBase, IModelClose, IModelCloseCompleted, IModelLoaded
    {
        /// <summary>
        /// Starts true because no window exists yet, so the timer loop does not try to close one
        /// before it has ever opened.
        /// </summary>
        private bool _isClose=true;
        private bool _isLoad;
        private TaskModel _taskModel;

        public CloseModel CloseModel { get; } = new CloseModel();

        private int _countDownSecond; 

        public int CountDownSecond
        {
            get => _countDownSecond;
            set => SetProperty(ref _countDownSecond, value);
        }
        

        public ICommand CancelTaskCommand { get; set; }

        public ICommand ShutDownCommand { get; set; }


        protected override void Initialize()
        {
            base.Initialize();
            CancelTaskCommand = new DelegateCommand(CancelTask);
            ShutDownCommand=new DelegateCommand(ShutDown);
        }

        private void ShutDown()
        {
            this.Close();
            _taskModel?.ShutDown();
        }

        private void CancelTask()
        {
            _taskModel?.CancelTask();
            this.Close();
        }

        public bool IsClose()
        {
            return _isClose;
        }

        public bool IsLoad()
        {
            return _isLoad;
        }

        /// <summary>
        /// Called on every timer pass while a task is within its last minute, so CountDownSecond
        /// refreshes about once per second.
        /// </summary>
        public void SetCurTask(TaskModel model)
        {
            this._taskModel = model;
            this.CountDownSecond = model.CountDownSecond;
        }

        public void Close()
        {
            CloseModel.Close();
        }

        /// <summary>
        /// Resets both flags so the timer loop will open the window again for the next task that
        /// comes near.
        /// </summary>
        public void CloseCompleted()
        {
            this._isClose = true;
            _isLoad = false;
        }

        public void Loaded()
        {
            _isLoad = true;
            _isClose = false;
        }
    }
}
