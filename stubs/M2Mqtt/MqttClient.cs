// Stand-in for the M2Mqtt package's client (not served by any registry): the members that
// MainViewModel calls, handing on to an MQTTnet client. Setting M2MQTT_BROKER to host:port points
// every client at that broker instead, over plain MQTT (the stand-in cloud on this machine).
using System;
using System.Buffers;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Protocol;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public enum MqttSslProtocols
    {
        TLSv1_2,
    }

    public class MqttClient
    {
        private readonly IMqttClient _client = new MqttClientFactory().CreateMqttClient();
        private readonly string _host;
        private readonly int _port;
        private readonly bool _secure;
        private int _messageId;

        public event EventHandler ConnectionClosed;

        public event EventHandler<MqttMsgPublishEventArgs> MqttMsgPublishReceived;

        public event EventHandler<MqttMsgPublishedEventArgs> MqttMsgPublished;

        /// <summary>
        /// secure connects with TLS 1.2 (the only protocol offered), trusting what the system
        /// trusts; the certificates are not used.
        /// </summary>
        public MqttClient(string brokerHostName, int brokerPort, bool secure, MqttSslProtocols sslProtocol, X509Certificate caCert, X509Certificate clientCert)
        {
            _host = brokerHostName;
            _port = brokerPort;
            _secure = secure;
            var broker = Environment.GetEnvironmentVariable("M2MQTT_BROKER");
            if (!string.IsNullOrEmpty(broker))
            {
                var parts = broker.Split(':');
                _host = parts[0];
                _port = int.Parse(parts[1]);
                _secure = false;
            }
            _client.DisconnectedAsync += e =>
            {
                if (e.ClientWasConnected)
                    ConnectionClosed?.Invoke(this, EventArgs.Empty);
                return Task.CompletedTask;
            };
            _client.ApplicationMessageReceivedAsync += e =>
            {
                MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray()));
                return Task.CompletedTask;
            };
        }

        public bool IsConnected => _client.IsConnected;

        /// <summary>
        /// Throws when the broker cannot be reached or refuses the login.
        /// </summary>
        public byte Connect(string clientId, string username, string password)
        {
            var builder = new MqttClientOptionsBuilder()
                .WithTcpServer(_host, _port)
                .WithClientId(clientId)
                .WithCredentials(username, password);
            if (_secure)
                builder.WithTlsOptions(o => o.UseTls().WithSslProtocols(SslProtocols.Tls12));
            var result = _client.ConnectAsync(builder.Build(), CancellationToken.None).GetAwaiter().GetResult();
            return (byte)result.ResultCode;
        }

        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            var builder = new MqttClientSubscribeOptionsBuilder();
            for (var i = 0; i < topics.Length; i++)
                builder.WithTopicFilter(topics[i], (MqttQualityOfServiceLevel)qosLevels[i]);
            _client.SubscribeAsync(builder.Build(), CancellationToken.None).GetAwaiter().GetResult();
            return (ushort)Interlocked.Increment(ref _messageId);
        }

        /// <summary>
        /// Returns at once with the message id; MqttMsgPublished tells later whether it was sent.
        /// </summary>
        public ushort Publish(string topic, byte[] message)
        {
            var messageId = (ushort)Interlocked.Increment(ref _messageId);
            var applicationMessage = new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(message).Build();
            _client.PublishAsync(applicationMessage, CancellationToken.None).ContinueWith(t =>
                MqttMsgPublished?.Invoke(this, new MqttMsgPublishedEventArgs(messageId, t.Status == TaskStatus.RanToCompletion && t.Result.IsSuccess)));
            return messageId;
        }

        public void Disconnect()
        {
            _client.DisconnectAsync(new MqttClientDisconnectOptions(), CancellationToken.None).GetAwaiter().GetResult();
        }
    }
}
