/*
 * Wraps a TaskInfo for display, exposing name, index and countdown state that raise change
 * notifications through SetProperty. Cancel and shutdown requests are passed back to the owning
 * MainViewModel along with this instance.
 */
using Log.Common;
using Mvvm.Common;
using Mvvm.Common.Commands;
using System;
using System.Windows.Input;
using QualaRa.Common;
using QualaRa.IService;
using QualaRa.Model;

namespace QualaRa.ViewModel
{
    public class TaskModel : ViewModelBase
    {
        private string _name;
        private string _countDownText;
        private int _index;
        /// <summary>
        /// Name is copied from this once in the constructor, so later edits to TaskInfo.Name do not
        /// reach Name.
        /// </summary>
        private readonly TaskInfo _taskInfo;
        private readonly MainViewModel _mainModel;
        private bool _isCountDown;

        public TaskInfo TaskInfo { get { return _taskInfo; } }
        /// <summary>
        /// Unlike CountDownText, this is a plain auto-property and raises no change notification.
        /// </summary>
        public int CountDownSecond { get; set; }
        /// <summary>
        /// 是否已开启定时任务
        /// </summary>
        public bool IsCountDown
        {
            get { return _isCountDown; }
            set { SetProperty(ref _isCountDown, value); }
        }
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                SetProperty(ref _index, value);
            }
        }
        public string CountDownText
        {
            get
            {
                return _countDownText;
            }
            set
            {
                SetProperty(ref _countDownText, value);
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        public ICommand CancelTaskCommand { get; set; }

        /// <summary>
        /// 任务是否可用。没有配置好的任务会被判定为不可用
        /// </summary>
        public bool IsValid { get; set; } = true;

        public TaskModel(TaskInfo taskInfo, MainViewModel mainModel)
        {
            _taskInfo = taskInfo;
            // A null taskInfo throws here before _mainModel is assigned.
            Name = _taskInfo.Name;
            _mainModel = mainModel;
        }
        protected override void Initialize()
        {
            base.Initialize();
            // CancelTaskCommand stays null until Initialize has run.
            CancelTaskCommand = new DelegateCommand(CancelTask, false);
        }

        public void CancelTask()
        {
            // The owning view model receives this instance and performs the removal.
            _mainModel.RemoveTask(this);
        }

        public void ShutDown()
        {
            _mainModel.ShutDown(this);
        }
    }
}
