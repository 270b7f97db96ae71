using System;
using System.Collections.Concurrent;
using System.Buffers;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.AspNet.SignalR.Hubs;
using MQTTnet;
using Newtonsoft.Json.Linq;

namespace WeOnlineApp.Tests
{
    /// <summary>One call that the hub context sent to a group.</summary>
    public class HubCall
    {
        public string Group { get; set; }
        public string Method { get; set; }
        public object[] Args { get; set; }

        /// <summary>
        /// Takes the first argument as is when it is a string and as JSON text otherwise; Arg reads
        /// one named property from that argument as JSON.
        /// </summary>
        public string ArgText => Args[0] as string ?? JToken.FromObject(Args[0]).ToString();
        public JToken Arg(string name) => JToken.FromObject(Args[0])[name];
    }

    /// <summary>Watches what the SignalR hub context sends, as shared/PLATFORM.md says.</summary>
    public class HubWatcher : HubPipelineModule
    {
        /// <summary>
        /// Static so that every pipeline instance and every test share one record; nothing here
        /// removes entries.
        /// </summary>
        public static readonly ConcurrentQueue<HubCall> Calls = new ConcurrentQueue<HubCall>();

        protected override bool OnBeforeOutgoing(IHubOutgoingInvokerContext context)
        {
            // The group is the signal name with the hg-IwbHub. prefix removed, so a call to group
            // X is stored under X.
            Calls.Enqueue(new HubCall
            {
                Group = context.Signal.Replace("hg-IwbHub.", ""),
                Method = context.Invocation.Method,
                Args = context.Invocation.Args
            });
            // Returning the base result lets the call go on to clients after it is recorded.
            return base.OnBeforeOutgoing(context);
        }

        public static HubCall WaitFor(string group, string method, Func<HubCall, bool> match = null, int milliseconds = 10000)
        {
            return Wait.For(() => Calls.FirstOrDefault(c => c.Group == group && c.Method == method && (match == null || match(c))), milliseconds);
        }
    }

    /// <summary>A test's own MQTT client on the local broker.</summary>
    public sealed class MqttProbe : IDisposable
    {
        private readonly IMqttClient _client = new MqttClientFactory().CreateMqttClient();

        public ConcurrentQueue<Tuple<string, string>> Received { get; } = new ConcurrentQueue<Tuple<string, string>>();

        public MqttProbe(params string[] topics)
        {
            _client.ApplicationMessageReceivedAsync += e =>
            {
                // Each payload is decoded as UTF-8 and stored with its topic.
                Received.Enqueue(Tuple.Create(e.ApplicationMessage.Topic, Encoding.UTF8.GetString(e.ApplicationMessage.Payload.ToArray())));
                return System.Threading.Tasks.Task.CompletedTask;
            };
            // Connecting and subscribing finish in the constructor, so the probe already receives
            // once it returns; the random client id keeps probes from displacing one another on
            // the broker.
            _client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).WithClientId("probe-" + Guid.NewGuid().ToString("N")).Build())
                .GetAwaiter().GetResult();
            foreach (var topic in topics)
            {
                _client.SubscribeAsync(topic).GetAwaiter().GetResult();
            }
        }

        public void Publish(string topic, string payload)
        {
            _client.PublishStringAsync(topic, payload).GetAwaiter().GetResult();
        }

        public Tuple<string, string> WaitFor(string topic, int milliseconds = 10000)
        {
            return Wait.For(() => Received.FirstOrDefault(m => m.Item1 == topic), milliseconds);
        }

        public void Dispose()
        {
            _client.DisconnectAsync().GetAwaiter().GetResult();
            _client.Dispose();
        }
    }

    public static class Wait
    {
        public static T For<T>(Func<T> probe, int milliseconds = 10000) where T : class
        {
            // Polls every 50 ms until probe returns non-null or the deadline passes, then returns
            // null instead of throwing; probe always runs at least once, even with zero
            // milliseconds.
            var until = DateTime.Now.AddMilliseconds(milliseconds);
            T value;
            while ((value = probe()) == null && DateTime.Now < until)
            {
                Thread.Sleep(50);
            }
            return value;
        }
    }
}
