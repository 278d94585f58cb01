// Stand-in for the platform's web service (token and device registration), the update server
// (update info, package download) and the MQTT cloud, which can't be had: one HttpListener and one
// MQTT broker (MQTTnet.Server, plain MQTT) on 127.0.0.1, data from its data folder (server.json,
// and the release packages it names).
// Usage: PlatformServer <port> [dataFolder] [mqttPort, 1883 if not given]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QualaRa.PlatformServer
{
    public class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;
        private readonly string _dataFolder;
        private readonly ConcurrentDictionary<string, bool> _tokens = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, JObject> _devices = new ConcurrentDictionary<string, JObject>();
        private readonly MqttServer _mqttServer;

        public StandInServer(int port, string dataFolder, int mqttPort)
        {
            _dataFolder = dataFolder;
            _data = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "server.json")));
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Listen);
            var options = new MqttServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointPort(mqttPort)
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointBoundIPV6Address(IPAddress.None).Build();
            _mqttServer = new MqttServerFactory().CreateMqttServer(options);
            _mqttServer.InterceptingPublishAsync += e =>
            {
                Console.WriteLine($"{e.ClientId} published on {e.ApplicationMessage.Topic}: {e.ApplicationMessage.ConvertPayloadToString()}");
                return Task.CompletedTask;
            };
            _mqttServer.StartAsync().GetAwaiter().GetResult();
        }

        public static void Main(string[] args)
        {
            var dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
            var mqttPort = args.Length > 2 ? int.Parse(args[2]) : 1883;
            using var server = new StandInServer(int.Parse(args[0]), dataFolder, mqttPort);
            Console.WriteLine($"Listening on http://127.0.0.1:{args[0]}/ and mqtt://127.0.0.1:{mqttPort} with data from {dataFolder}; Ctrl+C stops.");
            Thread.Sleep(Timeout.Infinite);
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                var request = context.Request;
                var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                switch (request.Url.AbsolutePath.Trim('/'))
                {
                    case "api/token":
                        WriteJson(context, IssueToken(JObject.Parse(body)));
                        break;
                    case "api/wjshardware/register":
                        WriteJson(context, Register(request.Headers["token"], JObject.Parse(body)));
                        break;
                    case "api/cloud/shutdown":
                        WriteJson(context, SendShutDown(JObject.Parse(body)));
                        break;
                    case "api/update/info":
                        WriteJson(context, UpdateInfo(request.QueryString["version"]));
                        break;
                    case "api/update/download":
                        Download(context, request.QueryString["attachmentId"]);
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }

        /// <summary>
        /// A token only for the tokenParam values in server.json.
        /// </summary>
        private JObject IssueToken(JObject param)
        {
            if (!JToken.DeepEquals(param, _data["tokenParam"]))
                return Fail("token参数错误");
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = true;
            return new JObject { ["status"] = 1, ["result"] = token };
        }

        /// <summary>
        /// Registers an SN of the device list; the first registration makes the device, later ones
        /// give the same device again.
        /// </summary>
        private JObject Register(string token, JObject param)
        {
            if (token == null || !_tokens.ContainsKey(token))
                return Fail("token无效");
            var sn = (string)param["deviceSN"];
            if (sn == null || !_data["deviceSns"].Values<string>().Contains(sn))
                return Fail("设备SN不存在");
            var device = _devices.GetOrAdd(sn, _ => new JObject
            {
                ["productKey"] = _data["productKey"],
                ["deviceName"] = "qr_" + sn,
                ["deviceSecret"] = Guid.NewGuid().ToString("N"),
                ["iotId"] = Guid.NewGuid().ToString("N"),
            });
            return new JObject { ["status"] = 1, ["result"] = device };
        }

        /// <summary>
        /// The cloud's shutdown command: {"subTime": ms}, or {} for an immediate one, on the shutdown
        /// topic of the device that SN registered as.
        /// </summary>
        private JObject SendShutDown(JObject param)
        {
            if (!_devices.TryGetValue((string)param["deviceSN"] ?? "", out var device))
                return Fail("设备未注册");
            var command = new JObject();
            if (param["subTime"] != null)
                command["subTime"] = param["subTime"];
            var message = new MqttApplicationMessageBuilder()
                .WithTopic($"/{device["productKey"]}/{device["deviceName"]}/user/zldevicestate")
                .WithPayload(command.ToString(Formatting.None)).Build();
            _mqttServer.InjectApplicationMessage(new InjectedMqttApplicationMessage(message) { SenderClientId = "cloud" }).GetAwaiter().GetResult();
            return new JObject { ["status"] = 1 };
        }

        /// <summary>
        /// The newest release above the given version (status 0 is success for the updater), or
        /// result null when there is none.
        /// </summary>
        private JObject UpdateInfo(string version)
        {
            var current = Version.Parse(version);
            var newest = _data["releases"].Children<JObject>()
                .Where(m => Version.Parse((string)m["version"]) > current)
                .OrderByDescending(m => Version.Parse((string)m["version"]))
                .FirstOrDefault();
            var result = newest == null ? null : new JObject
            {
                ["newesProVersionCode"] = newest["version"],
                ["attachmentId"] = newest["attachmentId"],
                ["isMustUpdate"] = newest["isMustUpdate"],
            };
            return new JObject { ["status"] = 0, ["result"] = result };
        }

        /// <summary>
        /// The package file of the release with this attachment id.
        /// </summary>
        private void Download(HttpListenerContext context, string attachmentId)
        {
            var release = _data["releases"].Children<JObject>().FirstOrDefault(m => (string)m["attachmentId"] == attachmentId);
            if (release == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            var bytes = File.ReadAllBytes(Path.Combine(_dataFolder, (string)release["file"]));
            context.Response.ContentType = "application/zip";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static JObject Fail(string message)
        {
            return new JObject { ["status"] = 0, ["message"] = message };
        }

        private static void WriteJson(HttpListenerContext context, JObject json)
        {
            var bytes = Encoding.UTF8.GetBytes(json.ToString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _listener.Close();
            _mqttServer.Dispose();
        }
    }
}
