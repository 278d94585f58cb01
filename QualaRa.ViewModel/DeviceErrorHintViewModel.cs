/*
 * Lets the user retry after a device error. ReTry reads the serial from SnManager and compares it
 * with the saved one. If they match, it registers the same device again and saves the new sign.
 * CloseCompleted, called once the view has closed, stops a pending retry from closing again or
 * changing ErrorResult.
 */
using System;
using System.Windows.Input;
using Log.Common;
using Mvvm.Common;
using Mvvm.Common.Commands;
using QualaRa.IService;
using QualaRa.Model.EnumDir;
using QualaRa.Usb;

namespace QualaRa.ViewModel
{
    /// <summary>
    /// Dialog shown when the USB device is missing or fails; ErrorResult tells the caller how it
    /// ended: Cancel on cancel, Register for a different device, Success after registering
    /// again.
    /// </summary>
    public class DeviceErrorHintViewModel : ViewModelBase, IModelClose, IModelCloseCompleted
    {
        /// <summary>
        /// Stays Cancel unless a retry changes it, so closing by any other path reports Cancel.
        /// </summary>
        private DeviceErrorResult _errorResult = DeviceErrorResult.Cancel;
        private readonly IConfigService _configService;
        private readonly IRegisterService _registerService;
        private readonly ISignService _signService;
        private ILog _log;

        public CloseModel CloseModel { get; } = new CloseModel();

        private bool _isReTrying;

        public bool IsReTrying
        {
            get => _isReTrying;
            set => SetProperty(ref _isReTrying, value);
        }

        public ICommand CancelCommand { get; set; }

        public ICommand ReTryCommand { get; set; }

        public DeviceErrorHintViewModel(IConfigService configService, IRegisterService registerService,
            ISignService signService, ILog log)
        {
            _configService = configService;
            _registerService = registerService;
            _signService = signService;
            _log = log;
        }

        /// <summary>
        /// Checked after each await, because the dialog can close while SnManager or the register
        /// service is still working.
        /// </summary>
        private bool _isCloseCompleted;

        protected override void Initialize()
        {
            base.Initialize();
            CancelCommand = new DelegateCommand(Cancel);
            ReTryCommand = new DelegateCommand(ReTry);
        }

        private async void ReTry()
        {
            // The finally block resets this flag on every exit path, including early returns and
            // exceptions.
            IsReTrying = true;

            try
            {
                var deviceSn = await SnManager.GetSnAsync();

                if (_isCloseCompleted)
                {
                    return;
                }

                // No device was found, so the dialog stays open and the user may retry.
                if (string.IsNullOrEmpty(deviceSn))
                {
                    return;
                }

                // A different serial is left for the caller to register as a new device, and no
                // register call is made here. For example, saved A with B plugged in gives
                // Register.
                if (_configService.GetSn() != deviceSn)
                {
                    _errorResult = DeviceErrorResult.Register;
                    this.Close();
                    return;
                }

                var computerId = _configService.GetComputerId();
                var (registerResult, signInfo) = await _registerService.Register(deviceSn, computerId);
                if (!registerResult)
                {
                    _log.Info("重试注册失败");
                    return;
                }

                // Saved before the second close check, so a successful registration is kept even
                // if the dialog closed in the meantime.
                _configService.SaveSn(deviceSn);
                _signService.SaveSign(signInfo);

                if (_isCloseCompleted)
                {
                    return;
                }

                _errorResult = DeviceErrorResult.Success;
                this.Close();
            }
            catch (Exception e)
            {
                _log.Error("重试失败",e);
            }
            finally
            {
                IsReTrying = false;
            }
        }

        private void Cancel()
        {
            this.Close();
        }

        public DeviceErrorResult ErrorResult()
        {
            return _errorResult;
        }

        private void Close()
        {
            this.CloseModel.Close();
        }

        public void CloseCompleted()
        {
            _isCloseCompleted = true;
        }
    }
}
