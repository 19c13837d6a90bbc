/*
 * Sends usage telemetry for trial accounts through the API client passed to the constructor. It
 * fires requests without waiting for their results. Start and stop events for a usage action pass
 * one gate that needs both the free-scan analytics setting on and a trial account. Malware details
 * need only the trial check and a non-empty list.
 */
using SharedDesktop.Realtime;
using CyleRia.Api;
using CyleRia.Api.Requests;
using CyleRia.User;
using System.Collections.Generic;
using Utilizr;
using Utilizr.VPN;


namespace SharedDesktop
{
    public class Analytics
    {
        CyleRia.Api.APIClient _api;
        public Analytics(CyleRia.Api.APIClient apiClient)
        {
            _api = apiClient;

        }

        public void StartAction(UsageAction action)
        {
            if (action == UsageAction.NONE)
            {
                return;
            }
            
            Send(action, UsageStatus.start);
        }
        public void StopAction(UsageAction action)
        {
            if (action == UsageAction.NONE)
            {
                return;
            }
            
            Send(action, UsageStatus.stop);

            // Stopping a total scan turns the free-scan analytics setting off and saves it, so
            // Send drops every later start and stop event.
            if(action== UsageAction.totalscan)
            {
                Loadable<Settings>.Instance.EnableFreeScanAnalytics = false;
                Loadable<Settings>.SaveInstance();
            }
        }

        public void SendMalwareDetails(List<MalwareAnalyticsItem> malwareItems)
        {
            if (!Loadable<Account>.Instance.IsTrial)
            {
                return;
            }

            // An empty list sends nothing, even for a trial account.
            if(malwareItems.Count == 0)
            {
                return;
            }
            _api.BeginExecuteRequest(new SendUsageMalwareInfoRequest()
            {
                malwareItems = malwareItems
            });
        }

        private void Send(UsageAction action, UsageStatus status)
        {
            if (!Loadable<Settings>.Instance.EnableFreeScanAnalytics)
            {
                return;
            }

            if (!Loadable<Account>.Instance.IsTrial)
            {
                return;
            }

            _api.BeginExecuteRequest(new SendUsageActionRequest(action, status));

        }

    }
}
