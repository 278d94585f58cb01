/*
 * Checks device registration against the test server: the SN found on a plugged key, failure on an
 * unknown SN, a down server or a wrong token parameter, refusal of a blank typed SN, and the
 * device-error retry. xUnit builds the class afresh for each test, so the constructor gives every
 * test an unregistered machine with no key plugged.
 */
using System.Threading.Tasks;
using Log.Common.Log4Net;
using QualaRa.Model;
using QualaRa.Model.Config;
using QualaRa.Model.EnumDir;
using QualaRa.Service;
using QualaRa.ServiceWeb;
using QualaRa.ViewModel;
using Xunit;

namespace QualaRa.Tests
{
    [Collection(AppStateCollection.Name)]
    public class RegistrationTests
    {
        private readonly Log4NetLog _log = new Log4NetLog();
        private readonly ConfigService _config;
        private readonly MqttSignService _sign = new MqttSignService();

        public RegistrationTests()
        {
            TestEnvironment.ResetConfig();
            TestEnvironment.PlugKey(null);
            // An empty DeviceInfo stands for no sign, so TryGetDeviceInfo fails until a
            // registration saves one.
            _sign.SaveSign(new DeviceInfo());
            _config = new ConfigService(_log);
        }

        /// <summary>
        /// A fresh service per call lets a test change the settings and register again.
        /// </summary>
        private RegisterService Register(AppSettingInfo settings)
        {
            return new RegisterService(new ServiceClientDefault(settings, _log), _log);
        }

        private RegistViewModel RegistView(int port)
        {
            return new RegistViewModel(_config, Register(TestEnvironment.Settings(port)), _sign);
        }

        [Fact]
        public async Task KeySnFound_RegistersAndStoresSnAndSign()
        {
            TestEnvironment.PlugKey("QRK-0001");
            using var server = TestEnvironment.StartServer(out var port);
            var model = RegistView(port);

            // Loaded searches the plugged key; with QRK-0001 it settles on Success with that SN,
            // and Next registers it.
            model.Loaded();
            await TestEnvironment.Until(() => model.SearchModel.Status == SearchSnStatus.Success);
            Assert.Equal("QRK-0001", model.SearchModel.Sn);
            model.SearchModel.NextCommand.Execute(null);
            await TestEnvironment.Until(() => model.Status == RegistStatus.RegistSuccess);

            // The test server names the device qr_ plus the SN under its product key.
            Assert.Equal("QRK-0001", _config.GetSn());
            Assert.True(_sign.TryGetDeviceInfo(out var productKey, out var deviceName));
            Assert.Equal("qrLocalProduct", productKey);
            Assert.Equal("qr_QRK-0001", deviceName);
            Assert.True(_sign.TryGetSign(out _, out _, out _, out _));
        }

        [Fact]
        public async Task UnknownSnOrServerDown_EndsRegistFailAndStoresNothing()
        {
            using var server = TestEnvironment.StartServer(out var port);
            // Both use QRK-9999: the first server knows no such SN, and the second model points at
            // a free port where nothing listens.
            foreach (var model in new[] { RegistView(port), RegistView(TestEnvironment.FreePort()) })
            {
                model.SearchModel.InputSnCommand.Execute(null);
                Assert.Equal(SearchSnStatus.Input, model.SearchModel.Status);
                model.SearchModel.Sn = "QRK-9999";
                model.SearchModel.NextCommand.Execute(null);
                await TestEnvironment.Until(() => model.Status == RegistStatus.RegistFail);
            }

            Assert.Equal("", _config.GetSn());
            Assert.False(_sign.TryGetDeviceInfo(out _, out _));
        }

        [Fact]
        public async Task RegisterRejectsAWrongTokenParam()
        {
            using var server = TestEnvironment.StartServer(out var port);
            var settings = TestEnvironment.Settings(port);
            var (registered, _) = await Register(settings).Register("QRK-0002", "pc");
            // The first registration proves the settings work, so the later refusal comes only
            // from the changed secret.
            Assert.True(registered);

            // The token request then differs from the server's tokenParam, so no token is issued
            // and Register gives false and no device.
            settings.TokenParam.AccessKeySecret = "wrong";
            var (refused, device) = await Register(settings).Register("QRK-0002", "pc");
            Assert.False(refused);
            Assert.Null(device);
        }

        [Fact]
        public void EmptyManualSn_ShowsTheDialogTextAndDoesNotRegister()
        {
            // A free port suffices, as a blank SN is refused before anything is sent; the dialog
            // function records the message and answers true.
            var model = RegistView(TestEnvironment.FreePort());
            string shown = null;
            model.DialogModel.ShowDialogFunc = (message, caption, ok) => { shown = message; return true; };

            model.SearchModel.InputSnCommand.Execute(null);
            model.SearchModel.Sn = "  ";
            model.SearchModel.NextCommand.Execute(null);

            Assert.Equal("请输入SN号！", shown);
            Assert.Equal(RegistStatus.SearchSn, model.Status);
        }

        [Fact]
        public async Task DeviceErrorRetry_SameSnWorks_OtherSnRegisters_NoKeyStaysOpen()
        {
            using var server = TestEnvironment.StartServer(out var port);
            _config.SaveSn("QRK-0001");
            // With QRK-0001 saved: no key gives Cancel and keeps the hint open, another SN's key
            // gives Register, and the saved SN's key gives Success, both of these closing it.
            foreach (var (plugged, expected) in new[] { ((string)null, DeviceErrorResult.Cancel), ("QRK-0002", DeviceErrorResult.Register), ("QRK-0001", DeviceErrorResult.Success) })
            {
                TestEnvironment.PlugKey(plugged);
                var model = new DeviceErrorHintViewModel(_config, Register(TestEnvironment.Settings(port)), _sign, _log);
                var closed = false;
                model.CloseModel.CloseAction = () => closed = true;

                model.ReTryCommand.Execute(null);
                // ErrorResult is read only once the retry has finished.
                await TestEnvironment.Until(() => !model.IsReTrying);

                Assert.Equal(expected, model.ErrorResult());
                Assert.Equal(plugged != null, closed);
            }
            // The QRK-0001 pass runs last, so the sign left at the end is that device's.
            Assert.True(_sign.TryGetDeviceInfo(out _, out var deviceName));
            Assert.Equal("qr_QRK-0001", deviceName);
        }
    }
}
