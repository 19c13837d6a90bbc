// Stand-in for the realtime messaging client (Ibt.Ortc.Api); plain: channels live in this process,
// so a message sent to a channel reaches the connected clients subscribed to it.
using System;
using System.Collections.Generic;
using System.Linq;
using Ibt.Ortc.Api.Extensibility;

namespace Ibt.Ortc.Api
{
    public class Ortc
    {
        /// <summary>
        /// ortcType is ignored: the same in-process factory comes back for any name.
        /// </summary>
        public IOrtcFactory LoadOrtcFactory(string ortcType)
        {
            return new OrtcFactory();
        }

        class OrtcFactory : IOrtcFactory
        {
            public OrtcClient CreateClient()
            {
                return new OrtcClient();
            }
        }
    }
}

namespace Ibt.Ortc.Api.Extensibility
{
    public delegate void OnConnectedDelegate(object sender);
    public delegate void OnDisconnectedDelegate(object sender);
    public delegate void OnExceptionDelegate(object sender, Exception ex);
    public delegate void OnMessageDelegate(object sender, string channel, string message);

    public interface IOrtcFactory
    {
        OrtcClient CreateClient();
    }

    public class OrtcClient
    {
        static readonly List<KeyValuePair<string, KeyValuePair<OrtcClient, OnMessageDelegate>>> Subscriptions = new List<KeyValuePair<string, KeyValuePair<OrtcClient, OnMessageDelegate>>>();

        public string ClusterUrl { get; set; }
        public bool IsConnected { get; private set; }

        public event OnConnectedDelegate OnConnected;
        public event OnDisconnectedDelegate OnDisconnected;
        public event OnExceptionDelegate OnException;

        /// <summary>
        /// Connects at once without contacting ClusterUrl or checking either key, and raises
        /// OnConnected on the calling thread.
        /// </summary>
        public void Connect(string applicationKey, string authenticationToken)
        {
            IsConnected = true;
            OnConnected?.Invoke(this);
        }

        public void Disconnect()
        {
            lock (Subscriptions)
                Subscriptions.RemoveAll(s => s.Value.Key == this);
            IsConnected = false;
            OnDisconnected?.Invoke(this);
        }

        public bool IsSubscribed(string channel)
        {
            lock (Subscriptions)
                return Subscriptions.Any(s => s.Key == channel && s.Value.Key == this);
        }

        /// <summary>
        /// subscribeOnReconnected is ignored.
        /// </summary>
        public void Subscribe(string channel, bool subscribeOnReconnected, OnMessageDelegate onMessage)
        {
            lock (Subscriptions)
                Subscriptions.Add(new KeyValuePair<string, KeyValuePair<OrtcClient, OnMessageDelegate>>(channel, new KeyValuePair<OrtcClient, OnMessageDelegate>(this, onMessage)));
        }

        public void Send(string channel, string message)
        {
            List<KeyValuePair<OrtcClient, OnMessageDelegate>> targets;
            lock (Subscriptions)
                targets = Subscriptions.Where(s => s.Key == channel).Select(s => s.Value).ToList();
            foreach (var target in targets)
                target.Value(target.Key, channel, message);
        }
    }
}
