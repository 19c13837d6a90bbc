/*
 * Tells whether a trial account's scan has run longer than Settings.Instance.FreeScanItemTimeLimit
 * milliseconds. The stopwatch starts at construction and Start restarts it from zero; a non-trial
 * account never gets true.
 */
using System.Diagnostics;
using CyleRia;
using Utilizr;
using CyleRia.User;

namespace SharedDesktop
{
    public class FreeScanTimeLimiter
    {
        Stopwatch _stopwatch;

        public FreeScanTimeLimiter()
        {
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }

        public void Start()
        {
            _stopwatch.Reset();
            _stopwatch.Start();
        }

        public bool ShouldAbortScan()
        {
            if (Account.Instance.IsTrial && Settings.Instance.FreeScanItemTimeLimit < _stopwatch.ElapsedMilliseconds)
                return true;

            return false;
        }
    }
}
