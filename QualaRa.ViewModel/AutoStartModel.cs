/*
 * Exposes the start-with-system setting as a bindable flag. LoadAutoStart reads the current state
 * through AutoStartHelper, and AutoStartCommand writes IsAutoStart back. If the write fails, it
 * logs the error and shows a message through the DialogModel that the owning view model assigns.
 * It then reloads, so the flag shows the real state again.
 */
using System;
using System.Windows.Input;
using Log.Common;
using Mvvm.Common;
using Mvvm.Common.Commands;
using QualaRa.Common;

namespace QualaRa.ViewModel
{
    public class AutoStartModel : ViewModelBase,IModelDialog
    {
        private ILog _log;

        public AutoStartModel(ILog log)
        {
            this._log = log;
        }

        private bool _isAutoStart;

        public bool IsAutoStart
        {
            get => _isAutoStart;
            set => SetProperty(ref _isAutoStart, value);
        }

        public ICommand AutoStartCommand { get; set; }


        protected override void Initialize()
        {
            base.Initialize();
            AutoStartCommand = new DelegateCommand(AutoStart);
        }

        public void LoadAutoStart()
        {
            try
            {
                IsAutoStart = AutoStartHelper.GetIsAutoStart();
            }
            catch (Exception e)
            {
                _log.Error("获取开机自启状态失败",e);
            }
                
        }

        /// <summary>
        /// Runs after the binding has already changed IsAutoStart, so it writes the new value
        /// rather than flipping it. DialogModel must be assigned before this runs.
        /// </summary>
        private void AutoStart()
        {
            try
            {
                AutoStartHelper.SetAutoStart(IsAutoStart);
            }
            catch (Exception e)
            {
                _log.Error("设置开机自启失败",e);
                this.DialogModel.ShowDialog("设置开机启动失败，请在修复后重试或者在关闭杀毒软件后重试。", "提示", "确定");
                // Reloading sets the toggle back to the state actually stored, so the UI does not
                // show a setting that was never applied.
                LoadAutoStart();
            }
        }

        public DialogModel DialogModel { get; set; }
    }
}
