/*
 * Runs the cloud path end to end against the test server: a registered device's main view model
 * reports itself online over MQTT, shutdown commands posted over HTTP become countdown tasks, and
 * cancelling the countdown removes its task. The order counts: broker variable, cloud
 * subscription, registration and saved sign, then MainViewModel.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Log.Common.Log4Net;
using Mvvm.Common;
using Newtonsoft.Json.Linq;
using QualaRa.Model;
using QualaRa.Service;
using QualaRa.ServiceWeb;
using QualaRa.ViewModel;
using uPLibrary.Networking.M2Mqtt;
using Xunit;

namespace QualaRa.Tests
{
    [Collection(AppStateCollection.Name)]
    public class CloudTests
    {
        /// <summary>
        /// QRK-0001 as the test server registers it: its product key, then qr_ and the SN as device
        /// name.
        /// </summary>
        private const string DeviceTopic = "/qrLocalProduct/qr_QRK-0001/user/";

        [Fact]
        public async Task DeviceReportsItsState_CommandsBecomeTasks_CountdownCancelRemovesTask()
        {
            TestEnvironment.ResetConfig();
            var log = new Log4NetLog();
            var config = new ConfigService(log);
            var sign = new MqttSignService();
            using var server = TestEnvironment.StartServer(out var port, out var mqttPort);
            using var http = new HttpClient();
            // Set before any MqttClient is built, as the client reads it in its constructor.
            Environment.SetEnvironmentVariable("M2MQTT_BROKER", "127.0.0.1:" + mqttPort);
            var reports = new BlockingCollection<string>();
            var cloud = new MqttClient("127.0.0.1", mqttPort, false, MqttSslProtocols.TLSv1_2, null, null);
            cloud.MqttMsgPublishReceived += (sender, e) => reports.Add(Encoding.UTF8.GetString(e.Message));
            cloud.Connect("cloud", "cloud", "");
            // Subscribed before MainViewModel exists, so the device's first report cannot come
            // before anyone listens.
            cloud.Subscribe(new[] { DeviceTopic + "zldevice" }, new byte[] { 0 });

            var (registered, device) = await new RegisterService(new ServiceClientDefault(TestEnvironment.Settings(port), log), log).Register("QRK-0001", "pc");
            Assert.True(registered);
            sign.SaveSign(device);
            var opened = new BlockingCollection<(string Name, ViewModelBase Model)>();
            var hintModel = new CancelShutDownHintViewModel(new AutoStartModel(log));
            var main = new MainViewModel(config, sign, log, new CountDownTaskModel(),
                new SynchronizationContext(), new AutoStartModel(log), hintModel);
            main.OpenWindow = (name, model) => opened.Add((name, model));
            try
            {
                // Nothing else prompts this report: a saved sign is enough for MainViewModel to
                // connect and report within 15 seconds.
                Assert.True(reports.TryTake(out var report, 15000));
                Assert.Equal("1", (string)JObject.Parse(report)["onlineState"]);

                // 300000 ms is 300 s, so after the delivery delay the task falls due 290 to 300
                // seconds ahead.
                await SendShutDown(http, port, 300000);
                await TestEnvironment.Until(() => main.TaskItems.Count == 1);
                var timed = main.TaskItems[0].TaskInfo;
                Assert.Equal("定时关机", timed.Name);
                Assert.InRange((timed.ShutDownTime - DateTime.Now).TotalSeconds, 290, 300);

                // Without subTime the command is immediate, yet it still becomes a countdown of
                // about 60 seconds, placed first in TaskItems.
                await SendShutDown(http, port, null);
                await TestEnvironment.Until(() => main.TaskItems.Count == 2);
                var immediate = main.TaskItems[0].TaskInfo;
                Assert.Equal("立即关机", immediate.Name);
                Assert.InRange((immediate.ShutDownTime - DateTime.Now).TotalSeconds, 50, 60);
                Assert.Equal(new[] { immediate.Id, timed.Id }, config.GetTaskInfos().OrderBy(m => m.ShutDownTime).Select(m => m.Id));

                // The countdown window opens within 5 seconds; cancelling there must open the
                // injected hint model and drop the immediate task from both the list and the
                // config.
                Assert.True(opened.TryTake(out var countDown, 5000));
                Assert.Equal(nameof(CountDownTaskModel), countDown.Name);
                ((CountDownTaskModel)countDown.Model).CancelTaskCommand.Execute(null);

                Assert.Contains(opened.ToArray(), m => m.Name == nameof(CancelShutDownHintViewModel) && m.Model == hintModel);
                Assert.Equal(new[] { timed.Id }, main.TaskItems.Select(m => m.TaskInfo.Id));
                Assert.Equal(new[] { timed.Id }, config.GetTaskInfos().Select(m => m.Id));
            }
            finally
            {
                // Nothing may fall due, and with the sign gone the device does not reconnect.
                foreach (var task in main.TaskItems.ToList())
                    main.RemoveTaskOnly(task);
                sign.SaveSign(new DeviceInfo());
                Environment.SetEnvironmentVariable("M2MQTT_BROKER", null);
            }
        }

        /// <summary>
        /// subTime is a delay in milliseconds, left out for an immediate shutdown; status 1 means
        /// the server sent the command.
        /// </summary>
        private static async Task SendShutDown(HttpClient http, int port, long? subTime)
        {
            var command = new JObject { ["deviceSN"] = "QRK-0001" };
            if (subTime != null)
                command["subTime"] = subTime;
            var answer = await http.PostAsync($"http://127.0.0.1:{port}/api/cloud/shutdown", new StringContent(command.ToString()));
            Assert.Equal(1, (int)JObject.Parse(await answer.Content.ReadAsStringAsync())["status"]);
        }
    }
}
