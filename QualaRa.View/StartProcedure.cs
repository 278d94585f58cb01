/*
 * Decides at startup between registration and normal work. Run compares the sn stored by
 * IConfigService with the one SnManager reads. No stored value opens an empty RegistView, and no
 * read value shows DeviceErrorHintView. A match calls IRegisterService.Register, and a mismatch
 * opens RegistView preset with the read value. Every path ends in StartWork, which starts the
 * singleton tray icon, or in Environment.Exit(0).
 */
using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using Log.Common;
using Mvvm.Common.WindowExtensions;
using QualaRa.IService;
using QualaRa.Model.EnumDir;
using QualaRa.Usb;
using QualaRa.View.Regist;
using QualaRa.ViewModel;

namespace QualaRa.View
{
    public class StartProcedure
    {
        private readonly IConfigService _configService;
        private readonly IRegisterService _registerService;
        private readonly ISignService _signService;
        private readonly ILog _log;

        public StartProcedure(IConfigService configService, IRegisterService registerService, ISignService signService, ILog log)
        {
            _configService = configService;
            _registerService = registerService;
            _signService = signService;
            _log = log;
        }

        public async Task Run()
        {
            var configSn = _configService.GetSn();
            if (string.IsNullOrEmpty(configSn)) //为空--直接注册
            {
                await RegisterDevice();
                return;
            }

            // Reached only when an sn is stored. A null or empty read is treated as no device
            // attached.
            var sn = await SnManager.GetSnAsync();
            if (string.IsNullOrEmpty(sn))
            {

                await DeviceErrorHint(DeviceErrorType.NoDevice);
                return;
            }

            // For example, stored "A" with read "A" goes to RegisterPlatform, while stored "A"
            // with read "B" opens the dialog preset with "B".
            if (configSn == sn) //检查重置后使用
            {
                await RegisterPlatform(sn);
            }
            else
            {
                await RegisterDevice(sn);
            }
        }

        async Task RegisterPlatform(string sn)
        {
            string computerId = _configService.GetComputerId();
            (bool isSuccess, Model.DeviceInfo deviceInfo) = await _registerService.Register(sn, computerId);
            // On failure nothing is saved, and the NetWorkError hint offers the same choices as
            // the no-device case.
            if (!isSuccess)
            {
                await DeviceErrorHint(DeviceErrorType.NetWorkError);
                return;
            }
            // The sn and the returned DeviceInfo are saved only after a successful Register,
            // before the tray starts.
            _configService.SaveSn(sn);
            _signService.SaveSign(deviceInfo);
            await StartWork();
        }

        private async Task RegisterDevice()
        {
            await RegisterDevice(false);
        }


        private async Task RegisterDevice(string sn)
        {
            await RegisterDevice(true, sn);
        }

        /// <summary>
        /// The user's choice picks the next step. Register reopens the registration dialog, Success
        /// starts the tray, and Cancel or any other value exits with code 0.
        /// </summary>
        async Task DeviceErrorHint(DeviceErrorType errorType)
        {
            _log.Info($"显示错误页面,错误原因:{errorType}");
            // DeviceErrorHintViewModel is not a singleton, so each hint gets a fresh view model.
            // ShowDialog blocks until the window closes, and only then is ErrorResult read.
            var viewModel = ServiceLocator.Current.GetInstance<DeviceErrorHintViewModel>();
            viewModel.CreateWindow<DeviceErrorHintView>().RegisterDrag<DeviceErrorHintView>("BrTitle").RegisterCloseButton<DeviceErrorHintView>("BtnClose").ShowDialog();
            var result = viewModel.ErrorResult();
            switch (result)
            {
                case DeviceErrorResult.Register:
                    // Register reopens the dialog with no preset sn, even when the hint followed a
                    // failed Register call.
                    await RegisterDevice();
                    break;

                case DeviceErrorResult.Success:
                    await StartWork();
                    break;

                case DeviceErrorResult.Cancel:
                default:
                    System.Environment.Exit(0);
                    break;
            }
        }

        private async Task RegisterDevice(bool isSearchDeviceSn, string sn = null)
        {
            var registViewModel = ServiceLocator.Current.GetInstance<RegistViewModel>();
            if (isSearchDeviceSn)
            {
                // The preset is applied before the window is created, so the view model already
                // holds the read sn when the dialog opens.
                registViewModel.SetSnResult(sn);
            }

            registViewModel.CreateWindow<RegistView>().RegisterDrag<RegistView>("BrTitle").RegisterCloseButton<RegistView>("BtnClose").ShowDialog();
            // Closing the dialog before Status reaches RegistSuccess ends the process. Otherwise the app
            // would keep running with no window and no tray icon.
            if (registViewModel.Status != RegistStatus.RegistSuccess)
            {
                System.Environment.Exit(0);
            }

            await StartWork();
        }

        private async Task StartWork()
        {
            // StartNotifyIcon is a singleton, so its constructor, which hooks the view models'
            // window requests, runs only on its first resolve.
            await ServiceLocator.Current.GetInstance<StartNotifyIcon>().Start();
        }
    }
}
