/*
 * Holds the application's shared services and runs account login, account creation and logout, and
 * stores locally the account data the API returns. The constructor builds the API client on a
 * background task and sets _apiReady when that task finishes, so the APIClient getter blocks
 * callers until then; the other services are created on the calling thread in the meantime. A
 * general response hook copies user and plan data from responses into the stored Account, Details
 * and ApiCredentials and raises update and upgrade events. Per-request hooks store tokens, config
 * values and VPN credentials. Login and account creation both end by raising LoggedIn, then
 * fetching config and an auto-login token before starting the realtime connection.
 */
using Ibt.Ortc.Api.Extensibility;
using SharedDesktop.Brand;
using SharedDesktop.Notifications;
using SharedDesktop.Realtime;
using SharedDesktop.SoftwareUpdate;
using SharedDesktop.Website;
using CyleRia;
using CyleRia.Api;
using CyleRia.Api.Requests;
using CyleRia.User;
using System;
using System.IO;
using System.Threading;
using System.Timers;
using Utilizr;
using Utilizr.Async;
using Utilizr.Info;
using Utilizr.Logging;
using Utilizr.Rest;
using Utilizr.VPN;
using BaseResponse = CyleRia.Api.BaseResponse;

namespace SharedDesktop
{
    public class AppState
    {
        public event EventHandler AccountDataUpdated;
        public event EventHandler AccountUpgradedToTemporary;
        public event EventHandler AccountUpgradedToPaid;
        public event EventHandler<LogoutEventArgs> LoggedOut;
        public event EventHandler LoggedIn;

        public NotificationManager NotificationManager { get; private set; }
        public IVPNController VPNController { get; private set; }
        public Links WebsiteLinks { get; private set; }
        /// <summary>
        /// While the client is still unassigned, a read waits for the background setup started in
        /// the constructor to signal _apiReady.
        /// </summary>
        public APIClient APIClient
        {
            get
            {
                if (_apiClient == null)
                {
                    _apiReady.WaitOne();
                }
                return _apiClient;
            }
            private set
            {
                _apiClient = value;
            }
        }

        public Version ApplicationVersion { get; private set; }

        public UpdateManager UpdateManager { get; private set; }

        public RTMClient RTMClient { get; private set; }
        public ScanScheduler ScanScheduler { get; private set; }
        public Analytics Analytics { get; private set; }

        /// <summary>
        /// Lets only one logout on an authentication error run at a time; an error that can't take
        /// the mutex at once is dropped rather than queued.
        /// </summary>
        private Mutex _authMutex;
        private APIClient _apiClient;
        /// <summary>
        /// The field holds the hourly refresh timer so it stays referenced for the life of this
        /// object.
        /// </summary>
        private System.Threading.Timer _apiTimer;
        private ManualResetEvent _apiReady;

        public AppState(SoftwareUpdate.IUpdateHandler updateHandler, Version applicationVersion, IVPNController vpnController)
        {
            // Starts unsignalled and is set only in the completion callback of the background API
            // setup.
            _apiReady = new ManualResetEvent(false);

            VPNController = vpnController;
            _authMutex = new Mutex(false);

            Log.BasicConfigure(Path.Combine(AppInfo.LogDirectory, "main.log"), "{Asctime} : {Category,10} : {LevelName} : {Message} : {InterestingObjects}");
            LogC.FileName = "app";

            this.ApplicationVersion = applicationVersion;

            // API setup runs off the calling thread. Links, UpdateManager, NotificationManager and
            // the realtime client below are built while it may still be running, and any read of
            // APIClient from them waits on _apiReady.
            AsyncHelper.BeginExecute(() =>
            {
                // The service URL comes from the brand configuration loaded from brand.json.
                this.APIClient = new APIClient(Loadable<SharedDesktop.Brand.Config>.Instance.ApiServiceUrl, this.ApplicationVersion);
                this.Analytics = new Analytics(this.APIClient);
                SetupApiHooks();
                // Refreshes once right away; the timer then repeats every 3,600,000 ms, that is
                // hourly, with its first tick an hour after setup.
                FetchApiCallForSchedule();
                _apiTimer = new System.Threading.Timer(o =>
                {
                    FetchApiCallForSchedule();
                }, null, 3600000, 3600000);
            }, ar =>
            {
                _apiReady.Set();
            });
            this.WebsiteLinks = new Links(this);
            this.UpdateManager = new UpdateManager(this, updateHandler);
            this.NotificationManager = new NotificationManager(this);

            SetupRTMClient();

            ScanScheduler = new ScanScheduler();

        }

        private void SetupRTMClient()
        {
            this.RTMClient = new RTMClient(this);
            // A realtime refresh message sends a plan request. Its response passes through the
            // general response hook, which updates the stored plan.
            this.RTMClient.RefreshAccount += message =>
            {
                this.APIClient.BeginExecuteRequest(new GetPlanRequest());
            };
        }

        /// <summary>
        /// Does nothing while no token is stored. Otherwise it refreshes user data. It also asks
        /// for a new auto-login token when the stored single sign-on expiry is less than an hour
        /// away: an expiry 30 minutes from now is earlier than now plus one hour, so it renews.
        /// </summary>
        private void FetchApiCallForSchedule()
        {
            if (!IsLoggedIn)
            {
                return;
            }
            APIClient.BeginExecuteRequest(new GetUserRequest());

            if (Loadable<ApiCredentials>.Instance.SSOExpiryTimestamp.ToDateTime(DateTimeKind.Utc) < DateTime.UtcNow.Add(TimeSpan.FromHours(1)))
            {
                APIClient.BeginExecuteRequest(new AutoLoginRequest());
            }
        }

        /// <summary>
        /// Runs Login on a background task; EndLoginAsync completes the call.
        /// </summary>
        public IAsyncResult LoginAsync(string email, string pwd, AsyncCallback callback = null)
        {
            return AsyncHelper.BeginExecute(() =>
            {
                Login(email, pwd);
            }, callback);
        }

        public void EndLoginAsync(IAsyncResult result)
        {
            AsyncHelper.EndExecute(result);
        }

        /// <summary>
        /// Stores the email and password before authenticating. The AuthRequest completion hook set
        /// up in SetupApiHooks then stores the returned token, user id and email. If authentication
        /// throws, the saved email and password stay and no login event is raised.
        /// </summary>
        public void Login(string email, string pwd)
        {
            APIClient.EmailAddress = email;
            CyleRia.User.Details.Instance.EmailAddress = email;
            CyleRia.User.Details.SaveInstance();
            Utilizr.Loadable<ApiCredentials>.Instance.Pwd(pwd);
            Utilizr.Loadable<ApiCredentials>.SaveInstance();
            APIClient.EmailAddress = email;

            var request = new AuthRequest()
            {
                password = pwd,
                deviceName = Environment.MachineName
            };
            // Blocks until the auth request completes; OnLoggedIn and PostLoginSetup run only
            // after it returns.
            request.EndExecute(request.Execute(APIClient));

            OnLoggedIn();
            PostLoginSetup();
        }

        public IAsyncResult ChangePasswordAsync(string newPassword, AsyncCallback callback)
        {
            return AsyncHelper.BeginExecute(() =>
            {
                ChangePassword(newPassword);
            }, callback);
        }

        public void EndChangePasswordAsync(IAsyncResult result)
        {
            AsyncHelper.EndExecute(result);
        }

        /// <summary>
        /// Only a 200 status updates the stored password and shows a success notice. Any exception
        /// shows a failure notice with its message and is rethrown to the caller.
        /// </summary>
        public void ChangePassword(string newPassword)
        {
            try
            {
                var response = APIClient.ExecuteRequest(new ChangePasswordRequest()
                {
                    password = newPassword
                });

                if (response.meta.statusCode == 200)
                {
                    Utilizr.Loadable<ApiCredentials>.Instance.Pwd(newPassword);
                    Utilizr.Loadable<ApiCredentials>.SaveInstance();
                    NotificationManager.ShowAdHocNotification(GetText.L.@_("Your password has been updated successfully."));
                }
            }
            catch (Exception ex)
            {
                NotificationManager.ShowAdHocNotification(GetText.L.@_("Failed to change password{0}{1}", Environment.NewLine, ex.Message));
                throw;
            }
        }

        /// <summary>
        /// Clears the client's email and token, the stored user name and every stored credential,
        /// then raises LoggedOut with either a user-action reason or the API error message. The
        /// stored email in Details is left in place. Clearing EncryptedToken makes IsLoggedIn
        /// false, which stops the response hook and the scheduled refresh.
        /// </summary>
        public void LogOut(bool userAction, string errorMessage = null)
        {
            APIClient.EmailAddress = null;
            APIClient.Token = string.Empty.ToSecureString();

            CyleRia.Api.ApiCredentials.Instance.Id = null;

            CyleRia.User.Details.Instance.Name = null;
            CyleRia.User.Details.SaveInstance();

            CyleRia.Api.ApiCredentials.Instance.PasswordSecure = null;
            CyleRia.Api.ApiCredentials.Instance.EncryptedToken = null;
            CyleRia.Api.ApiCredentials.Instance.EncryptedSSOToken = null;
            CyleRia.Api.ApiCredentials.Instance.SSOExpiryTimestamp = 0;
            CyleRia.Api.ApiCredentials.Instance.EncryptedPushToken = null;
            CyleRia.Api.ApiCredentials.Instance.PushTokenExpiryTimestamp = 0;
            CyleRia.Api.ApiCredentials.Instance.PushChannel = null;
            CyleRia.Api.ApiCredentials.SaveInstance();

            OnLoggedOut(userAction ? LogoutEventArgs.UserAction() : LogoutEventArgs.APIError(errorMessage));

        }

        public IAsyncResult CreateAccountAsync(string name, string email, string pwd, AsyncCallback callback = null)
        {
            return AsyncHelper.BeginExecute(() =>
            {
                CreateAccount(name, email, pwd);
            }, callback);
        }

        public void EndCreateAccount(IAsyncResult result)
        {
            AsyncHelper.EndExecute(result);
        }

        /// <summary>
        /// Saves the name, email and password locally, fetches a challenge token, and sends it with
        /// the account details and the current thread's culture tag.
        /// </summary>
        public void CreateAccount(string name, string email, string pwd)
        {
            APIClient.EmailAddress = email;

            CyleRia.User.Details.Instance.Name = name;
            CyleRia.User.Details.Instance.EmailAddress = email;
            Utilizr.Loadable<ApiCredentials>.Instance.Pwd(pwd);
            CyleRia.User.Details.Instance.Save(string.Empty);
            Utilizr.Loadable<ApiCredentials>.Instance.Save(string.Empty);

            var response = APIClient.ExecuteRequest(new GetAccountChallengeRequest());

            var req = new CreateAccountRequest()
            {
                name = name,
                challengeToken = response.Result.challengeToken,
                email = email,
                password = pwd,
                language = System.Threading.Thread.CurrentThread.CurrentCulture.IetfLanguageTag
            };

            try
            {
                APIClient.ExecuteRequest(req);
            }
            catch (ApiException ex)
            {
                //If this is the case, the user has 
                //already created an account on the desktop
                //just log in
                if (ex.StatusCode == 409)
                {
                    Login(email, pwd);
                    return;
                }
                // Any other API error, and any non-API exception, propagates with the locally
                // saved details left in place.
                throw;
            }

            OnLoggedIn();
            PostLoginSetup();
        }

        /// <summary>
        /// Sends the config and auto-login requests together and waits for both. A failure in
        /// either is only logged, so the realtime connection is still attempted.
        /// </summary>
        private void PostLoginSetup()
        {
            APIClient.EmailAddress = Details.Instance.EmailAddress;
            //the next request requires the user id to be set, so do all after login async requests here
            var tasks = new[]{
                    new GetConfigRequest().Execute(APIClient),
                    new AutoLoginRequest().Execute(APIClient)
                };

            try
            {
                AsyncHelper.WaitComplete(tasks);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            this.RTMClient.StartConnectionIfValid();
        }

        private void SetupApiHooks()
        {
            // Runs for every response. It skips responses that arrive while logged out, challenge
            // and version responses, and any response missing user or plan data. The trial and
            // temporary flags are read before the Account update so upgrades can be detected:
            // trial to temporary raises AccountUpgradedToTemporary, and trial or temporary to paid
            // raises AccountUpgradedToPaid. Both come after AccountDataUpdated.
            this.APIClient.ResponseReceived += (Object response, Type requestType) =>
            {
                IBaseResponse responseObject = (IBaseResponse)response;
                IData responseData = responseObject.idata;
                if (!IsLoggedIn)
                {
                    return;
                }
                if ((requestType == typeof(GetAccountChallengeRequest) || requestType == typeof(GetVersionRequest)))
                {
                    return;
                }

                if (responseData.user == null)
                {
                    Log.Info("API_HOOK", "Received null user data in api hook from request type {0}", requestType.Name);
                    return;
                }

                if (responseData.plan == null)
                {
                    Log.Info("API_HOOK", "Received null plan data in api hook from request type {0}", requestType.Name);
                    return;
                }

                bool isNewPlan = Loadable<Account>.Instance.PlanCode != responseData.plan.planCode;

                Loadable<CyleRia.Api.ApiCredentials>.Instance.Id = responseData.user.id;
                Loadable<CyleRia.Api.ApiCredentials>.SaveInstance();

                Loadable<Details>.Instance.Name = responseData.user.name;
                // An empty email from the API keeps the stored address instead of wiping it.
                if (!string.IsNullOrEmpty(responseData.user.email))
                {
                    Loadable<Details>.Instance.EmailAddress = responseData.user.email;
                }
                else
                {
                    Log.Error("API_HOOK", "Api returned a null or empty value for user email address, not updating");
                }
                Loadable<Details>.SaveInstance();

                bool wasTrial = Loadable<Account>.Instance.IsTrial;
                bool wasTemporary = Loadable<Account>.Instance.IsTemporary;

                Loadable<Account>.Instance.PlanName = responseData.plan.name;
                Loadable<Account>.Instance.PlanCode = responseData.plan.planCode;
                Loadable<Account>.Instance.DiscountPercentage = (int)responseData.plan.discountPercentage;
                Loadable<Account>.Instance.PlanExpires = responseData.plan.expiry;
                Loadable<Account>.Instance.DeviceIsLicenced = responseData.user.isLicenced;
                Loadable<Account>.SaveInstance();

                bool nowTemporaryAndWasTrial = wasTrial && Loadable<Account>.Instance.IsTemporary;
                bool nowIssPaidAndWasTrialOrTemp = (wasTrial || wasTemporary) && Loadable<Account>.Instance.IsPaid;

                OnAccountDataUpdated();

                if (nowTemporaryAndWasTrial)
                {
                    OnAccountUpgradedToTemporary();
                }

                if (nowIssPaidAndWasTrialOrTemp)
                {
                    OnAccountUpgradedToPaid();
                }
            };

            this.APIClient.AddCustomRequestCompleteHook<GetVPNCitiesRequest, BaseResponse<GetVPNCitiesResponse>>((request, response) =>
            {
                // The cities from every completed cities request are passed as an array to the
                // stored city list.
                Loadable<CyleRia.CityList>.Instance.Update(response.Result.ToArray());
            });

            this.APIClient.AddCustomRequestCompleteHook<AuthRequest, BaseResponse<AuthResponse>>((request, response) =>
            {
                Utilizr.Loadable<ApiCredentials>.Instance.Token(response.Result.token);
                Utilizr.Loadable<ApiCredentials>.Instance.Id = response.data.user.id;
                Utilizr.Loadable<ApiCredentials>.SaveInstance();
                Utilizr.Loadable < Details>.Instance.EmailAddress = response.data.user.email;
                Utilizr.Loadable<Details>.SaveInstance();
            });

            this.APIClient.AddCustomRequestCompleteHook<CreateAccountRequest, BaseResponse<CreateAccountResponse>>((request, response) =>
            {
                Utilizr.Loadable<ApiCredentials>.Instance.Token(response.Result.authToken);
                Utilizr.Loadable<ApiCredentials>.Instance.Id = response.data.user.id;
                Utilizr.Loadable<ApiCredentials>.SaveInstance();
                Utilizr.Loadable <Details>.Instance.EmailAddress = response.data.user.email;
                Utilizr.Loadable<Details>.SaveInstance();
            });

            this.APIClient.AddCustomRequestCompleteHook<AutoLoginRequest, BaseResponse<AutoLoginResponse>>((request, response) =>
            {
                Loadable<ApiCredentials>.Instance.SSOQueryParam = response.Result.urlQuery;
                Loadable<ApiCredentials>.Instance.SSOToken(response.Result.token);
                // Expiry is stored as the current Unix time plus the response TTL: a TTL of 3600
                // issued at time 1,000,000 stores 1,003,600. FetchApiCallForSchedule renews once
                // that is under an hour away.
                Loadable<ApiCredentials>.Instance.SSOExpiryTimestamp = DateTime.UtcNow.ToUnixTimestamp(DateTimeKind.Utc) + response.Result.ttl;
                Loadable<ApiCredentials>.SaveInstance();
            });

            this.APIClient.AddCustomRequestCompleteHook<GetConfigRequest, BaseResponse<GetConfigResponse>>((request, response) =>
            {
                Loadable<VpnSecrets>.Instance.IPSecSharedSecret = response.Result.Secret;
                Loadable<VpnSecrets>.Instance.OpenVpnCertificate = response.Result.Certificate;
                Loadable<VpnSecrets>.SaveInstance();
                Loadable<ApiCredentials>.Instance.AntivirusLicenceKey(response.Result.LicenceKey);
                Loadable<ApiCredentials>.SaveInstance();
            });

            this.APIClient.AddCustomRequestCompleteHook<GetPushTokenRequest, BaseResponse<GetPushTokenResponse>>((request, response) =>
            {
                Loadable<ApiCredentials>.Instance.PushToken(response.Result.authToken);
                // Push token expiry is stored the same way, as a Unix timestamp that is now plus
                // the remaining TTL in seconds.
                Loadable<ApiCredentials>.Instance.PushTokenExpiryTimestamp = DateTime.UtcNow.AddSeconds(response.Result.remainingTtl).ToUnixTimestamp(DateTimeKind.Utc);
                Loadable<ApiCredentials>.Instance.PushChannel = response.Result.channelName;
                Loadable<ApiCredentials>.SaveInstance();
            });

            APIClient.AddCustomRequestCompleteHook<GetVPNAccountRequest, BaseResponse<GetVPNAccountResponse>>((request, response) =>
            {
                Loadable<CyleRia.User.Details>.Instance.VPNUsername = response.Result.username;
                Loadable<CyleRia.User.Details>.SaveInstance();
                Loadable<ApiCredentials>.Instance.VpnPassword(response.Result.password);
                Loadable<ApiCredentials>.SaveInstance();
            });

            // Only the thread that takes the mutex at once proceeds. The IsLoggedIn check stops a
            // second LoggedOut event when an error arrives after logout has already cleared the
            // token.
            this.APIClient.AuthenticationError += (object sender, RestClient.AuthErrorEventArgs args) =>
            {
                if (!_authMutex.WaitOne(0, false))
                {
                    return;
                }

                try
                {
                    if (this.IsLoggedIn)
                    {
                        LogOut(false, args.Message);
                    }
                }
                finally
                {
                    _authMutex.ReleaseMutex();
                }
            };
        }

        /// <summary>
        /// Each raiser copies the delegate to a local before the null check, so an unsubscribe
        /// between the check and the call can't cause a null invoke.
        /// </summary>
        protected virtual void OnAccountDataUpdated()
        {
            var handler = AccountDataUpdated;
            if (handler == null) return;
            handler(this, new EventArgs());
        }

        protected virtual void OnAccountUpgradedToTemporary()
        {
            var handler = AccountUpgradedToTemporary;
            if (handler == null) return;
            handler(this, new EventArgs());
        }

        protected virtual void OnAccountUpgradedToPaid()
        {
            var handler = AccountUpgradedToPaid;
            if (handler == null) return;
            handler(this, new EventArgs());
        }

        protected virtual void OnLoggedOut(LogoutEventArgs args)
        {
            var handler = LoggedOut;
            if (handler == null) return;
            handler(this, args);
        }

        protected virtual void OnLoggedIn()
        {
            var handler = LoggedIn;
            if (handler == null) return;
            handler(this, new EventArgs());
        }

        /// <summary>
        /// Logged in means a non-empty encrypted token is stored; LogOut sets it to null.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return!string.IsNullOrEmpty(Loadable<ApiCredentials>.Instance.EncryptedToken);
            }
        }

        
    }
}
