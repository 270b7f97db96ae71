// Stand-in for the WeEngine library's scene pusher: it queues a play's scene, guide, environment
// and common messages and hands them to its SendMsg handlers, in order, while it runs.
using System;
using System.Collections.Generic;

namespace WeEngine.Message
{
    public class ScenePushMessage
    {
        /// <summary>A new scene (type 1) of a play.</summary>
        public ScenePushMessage(string playNo, string path) : this(1)
        {
            this.playNo = playNo;
            this.path = path;
        }

        /// <summary>2 guidance, 3 environment, 4 common message; the text goes in content.</summary>
        public ScenePushMessage(int type)
        {
            this.type = type;
        }

        public int type { get; set; }
        public string playNo { get; set; }
        public string path { get; set; }
        public string content { get; set; }
    }

    public class ScenePusher
    {
        private readonly Queue<ScenePushMessage> _queue = new Queue<ScenePushMessage>();
        private readonly object _lock = new object();

        public event Action<ScenePushMessage> SendMsg;

        public bool IsRunning { get; private set; }

        /// <summary>True while no handler is attached.</summary>
        public bool NeedHandel => SendMsg == null;

        public bool Start()
        {
            IsRunning = true;
            Flush();
            return IsRunning;
        }

        public void Stop()
        {
            IsRunning = false;
        }

        public void Push(ScenePushMessage message)
        {
            lock (_lock)
            {
                _queue.Enqueue(message);
            }
            Flush();
        }

        private void Flush()
        {
            lock (_lock)
            {
                while (IsRunning && SendMsg != null && _queue.Count > 0)
                {
                    SendMsg(_queue.Dequeue());
                }
            }
        }
    }
}
