/*
 * Drives registration in steps shown by Status. SearchModel finds or accepts a serial, and its
 * SearchSnCompleted callback registers that serial with the computer id. Success saves both the
 * serial and the sign. A caller that already knows the serial can call SetSnResult before the view
 * loads, so Loaded skips the device search. PreviousCommand returns to searching.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Mvvm.Common;
using Mvvm.Common.Commands;
using QualaRa.IService;
using QualaRa.Model;
using QualaRa.Model.EnumDir;

namespace QualaRa.ViewModel
{
    public class RegistViewModel : ViewModelBase, IModelLoaded, IModelDialog, IModelClose
    {
        private IConfigService _configService;
        private IRegisterService _registService;
        private ISignService _signService;

        public DialogModel DialogModel { get; } = new DialogModel();
        public CloseModel CloseModel { get; } = new CloseModel();


        private RegistStatus _status = RegistStatus.SearchSn;

        public RegistStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public ICommand PreviousCommand { get; set; }

        public SearchSnControlModel SearchModel { get; private set; }

        public RegistViewModel(IConfigService configService,
            IRegisterService registService, ISignService signService)
        {
            this._configService = configService;
            this._registService = registService;
            this._signService = signService;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The callback is wired at creation, so Next on SearchModel always reaches
            // SearchSnCompleted. SearchModel also shares this model's DialogModel for its prompts.
            this.SearchModel = new SearchSnControlModel(this.DialogModel)
            {
                SearchSnCompleted = SearchSnCompleted
            };
            PreviousCommand = new DelegateCommand(Previous);
        }

        private async void Previous()
        {
            // Status returns to the search step before the new search starts, so the view switches
            // back at once.
            Status = RegistStatus.SearchSn;
            await SearchModel.StartGetSn();
        }


        private async void SearchSnCompleted(string sn)
        {
            var computerId = _configService.GetComputerId();

            // Status goes to Registing, then to RegistSuccess or RegistFail once the service
            // answers.
            this.Status = RegistStatus.Registing;

            var result = await Register(sn, computerId);
            this.Status = result ? RegistStatus.RegistSuccess : RegistStatus.RegistFail;
        }

        /// <summary>
        /// Set by SetSnResult. Once it is true, Loaded never searches the device again for this
        /// instance.
        /// </summary>
        private bool _isLoad;

        public void SetSnResult(string sn)
        {
           SearchModel.SetSnResult(sn);
           _isLoad = true;
        }

        public async void Loaded()
        {
            if (_isLoad)
            {
                return;
            }

            await SearchModel.StartGetSn();
        }


        /// <summary>
        /// Nothing is saved when registration fails, so a failed attempt leaves the stored serial
        /// and sign as they were.
        /// </summary>
        private async Task<bool> Register(string sn, string computerId)
        {
            var (registerResult, signInfo) = await _registService.Register(sn, computerId);
            if (registerResult)
            {
                //保存记录
                this._configService.SaveSn(sn);
                //保存签名信息
                this._signService.SaveSign(signInfo);
            }

            return registerResult;
        }
    }
}
