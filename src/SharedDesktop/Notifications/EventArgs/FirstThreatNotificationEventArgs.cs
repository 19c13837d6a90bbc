/*
 * Carries a flagged file path and its threat type for a Marketing-type toast, and both properties
 * raise PropertyChanged when set.
 */
using System;
using CyleRia;

namespace SharedDesktop.Notifications.EventArgs
{
    [Serializable]
    public class FirstThreatNotificationEventArgs : AbstractToastNotificationEventArgs
    {
        private string _filePath;
        private string _threatType;

        public FirstThreatNotificationEventArgs(string filePath, string threatType, int? timeoutMs) {
            this.NotificationType = NotificationType.Marketing;

            // Replaces the base default of 10000 ms, so passing null leaves TimeoutMs null.
            TimeoutMs = timeoutMs;
            FilePath = filePath;
            ThreatType = threatType;
        }

        /// <summary>
        /// The full file path that was flagged
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            // Goes through the base OnPropertyChanged so a bound view picks up the new path.
            set
            {
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// The type of threat detected
        /// </summary>
        public string ThreatType
        {
            get
            {
                return _threatType;
            }
            set
            {
                _threatType = value;
                OnPropertyChanged("ThreatType");
            }
        }
    }
}
