/*
 * Gets a device serial for registration, either read over USB through SnManager or typed by the
 * user, and reports progress through Status. Next passes the serial to SearchSnCompleted, which
 * the owner must set before Next runs. Blank input shows a prompt through the shared dialog model
 * instead.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Mvvm.Common;
using Mvvm.Common.Commands;
using QualaRa.Model.EnumDir;
using QualaRa.Usb;

namespace QualaRa.ViewModel
{
    public class SearchSnControlModel : ViewModelBase
    {
        private SearchSnStatus _status;
        private string _sn;
        private DialogModel _dialogModel;

        public string Sn
        {
            get => _sn;
            set => SetProperty(ref _sn, value);
        }
        public SearchSnStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public ICommand NextCommand { get; set; }
        public ICommand ReGetSnCommand { get; set; }

        public ICommand InputSnCommand { get; set; }

        public Action<string> SearchSnCompleted { get; set; }

        public SearchSnControlModel(DialogModel dialogModel)
        {
            this._dialogModel = dialogModel;
        }

        protected override void Initialize()
        {
            base.Initialize();
            NextCommand = new DelegateCommand(Next);
            ReGetSnCommand = new DelegateCommand(ReGetSn);
            InputSnCommand = new DelegateCommand(InputSn);
        }

        private void InputSn()
        {
            // Only switches the view to manual input; Sn keeps its current value.
            Status =SearchSnStatus.Input;
        }

        private async void ReGetSn()
        {
            await this.StartGetSn();
        }

        private void Next()
        {
            // Whitespace-only input counts as missing here, while SetSnResult and StartGetSn treat
            // only null or empty as missing.
            if (string.IsNullOrWhiteSpace(Sn))
            {
                this._dialogModel.ShowDialog("请输入SN号！", "提示", "确定");
                return;
            }

            this.SearchSnCompleted(Sn);
        }

        public void SetSnResult(string sn)
        {
            Sn = sn;
            // Applies the same rule as StartGetSn, where null or empty gives Error and anything
            // else gives Success, but without reading the device.
            Status = string.IsNullOrEmpty(sn) ? SearchSnStatus.Error : SearchSnStatus.Success;
        }

        public async Task StartGetSn()
        {
            // If the read fails, Sn keeps its previous value and only Status shows Error.
            Status = SearchSnStatus.Searching;
            var sn = await SnManager.GetSnAsync();

            if (string.IsNullOrEmpty(sn))
            {
                Status = SearchSnStatus.Error;
                return;
            }

            Sn = sn;
            Status = SearchSnStatus.Success;
        }
    }
}
