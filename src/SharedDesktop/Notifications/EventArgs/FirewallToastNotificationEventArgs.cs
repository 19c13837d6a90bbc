using System;

namespace SharedDesktop.Notifications.EventArgs
{
    [Serializable]
    public class FirewallToastNotificationEventArgs : AbstractToastNotificationEventArgs
    {
        /// <summary>
        /// Unless timeoutMs is given, it defaults to null, which replaces the base 10-second
        /// timeout.
        /// </summary>
        public FirewallToastNotificationEventArgs(int pid, string destinationAddress, int destinationPort, int protocol,
            string localAddress, int localPort, string application, TrafficDirection direction, int? timeoutMs = null)
        {
            this.NotificationType = NotificationType.Firewall;

            this.PID = pid;
            this.DestinationAddress = destinationAddress;
            this.DestinationPort = destinationPort;
            this.Protocol = protocol;
            this.LocalAddress = localAddress;
            this.LocalPort = localPort;
            this.Application = application;
            this.Direction = direction;
            this.TimeoutMs = timeoutMs;
        }

        /// <summary>
        /// The PID of the application attempting to traffic out.
        /// </summary>
        public int PID { get; private set; }
        /// <summary>
        /// The address the PID is attempting to send upstream to.
        /// </summary>
        public string DestinationAddress { get; private set; }
        /// <summary>
        /// The port the PID is attempting to send upstream to.
        /// </summary>
        public int DestinationPort { get; private set; }
        /// <summary>
        /// Kept as a raw integer. Nothing in this class maps it to a protocol name.
        /// </summary>
        public int Protocol { get; private set; }
        public string LocalAddress { get; private set; }
        public int LocalPort { get; private set; }
        /// <summary>
        /// The full path of the application attempting to traffic out.
        /// </summary>
        public string Application { get; private set; }
        public TrafficDirection Direction { get; private set; }

        /// <summary>
        /// Nested type, so code outside refers to it as
        /// FirewallToastNotificationEventArgs.TrafficDirection.
        /// </summary>
        public enum TrafficDirection { Inbound, Outbound }
    }
}
