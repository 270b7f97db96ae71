// Stand-in for the WeMessageService library (the drill system's MQTT message client), on MQTTnet.
// Topics: a client subscribes "{ClientId}/{topic}" or a topic as given; SendMsg publishes to
// "{target}/{type}/{ClientId}" for each id of a target written "a@b", or to its own id.
using System;
using System.Buffers;
using System.Threading;
using System.Threading.Tasks;
using IwbZero.ToolCommon.LogHelpers;
using MQTTnet;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace WeMessageService
{
    public class M2MqttMsgClient
    {
        private readonly IMqttClient _client = new MqttClientFactory().CreateMqttClient();
        private MqttClientOptions _options;
        private EventHandler<MqttMsgPublishEventArgs> _handler;

        public M2MqttMsgClient()
        {
            _client.ApplicationMessageReceivedAsync += e =>
            {
                _handler?.Invoke(this, new MqttMsgPublishEventArgs(e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray()));
                return Task.CompletedTask;
            };
        }

        public string ClientId { get; private set; }

        public bool IsConnected => _client.IsConnected;

        /// <summary>True when the client has no settings or has no connection.</summary>
        public bool NotValidate => _options == null || !_client.IsConnected;

        public void SetOptions(string serverIp, int port, string clientId, string name, string secretKey)
        {
            ClientId = clientId;
            _options = new MqttClientOptionsBuilder()
                .WithTcpServer(serverIp, port)
                .WithClientId(clientId)
                .WithCredentials(name, secretKey)
                .WithTimeout(TimeSpan.FromSeconds(5))
                .Build();
            Connect();
        }

        public void SetReceivedHandler(EventHandler<MqttMsgPublishEventArgs> handler)
        {
            _handler = handler;
        }

        /// <summary>Connected, reconnecting once if not.</summary>
        public bool CheckClient()
        {
            return _client.IsConnected || Connect();
        }

        public void SubscribeTopic(string topic, bool withClientId)
        {
            var filter = withClientId ? $"{ClientId}/{topic}" : topic;
            Run(() => _client.SubscribeAsync(filter), "subscribe " + filter);
        }

        public void SendMsg(string type, string json, string target)
        {
            foreach (var id in (target ?? ClientId ?? "").Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries))
            {
                SendMessage($"{id}/{type}/{ClientId}", json);
            }
        }

        public void SendMessage(string topic, string msg)
        {
            if (NotValidate)
            {
                LogHelper.LogError(this, $"message client not connected, dropped {topic}: {msg}");
                return;
            }
            Run(() => _client.PublishStringAsync(topic, msg), "publish " + topic);
        }

        public void DisConnect()
        {
            if (_client.IsConnected)
            {
                Run(() => _client.DisconnectAsync(), "disconnect");
            }
        }

        private bool Connect()
        {
            if (_options == null)
            {
                return false;
            }
            return Run(() => _client.ConnectAsync(_options, CancellationToken.None), $"connect {ClientId}");
        }

        private bool Run(Func<Task> action, string what)
        {
            try
            {
                action().GetAwaiter().GetResult();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(this, $"{what} failed: {ex.Message}");
                return false;
            }
        }
    }
}

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    /// <summary>Stand-in for M2Mqtt's publish event arguments: the topic and the payload bytes.</summary>
    public class MqttMsgPublishEventArgs : EventArgs
    {
        /// <summary>
        /// Takes and exposes only topic and payload; M2Mqtt's own class also carries DupFlag,
        /// QosLevel and Retain from its constructor.
        /// </summary>
        public MqttMsgPublishEventArgs(string topic, byte[] message)
        {
            Topic = topic;
            Message = message;
        }

        public string Topic { get; }

        public byte[] Message { get; }
    }
}
