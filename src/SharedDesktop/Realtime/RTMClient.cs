/*
 * Keeps a realtime push connection open for a logged-in user and turns incoming messages into
 * typed .NET events. StartConnectionIfValid checks the login state. It then refreshes the push
 * token on a worker thread when it is missing, has no channel, or is near expiry, and connects
 * with that token. Once the client reports it is connected, ClientOnOnConnected subscribes to the
 * user's push channel. Each message on that channel is decoded by MessageFactory and delivered
 * through reflection to every public event whose single parameter type matches the decoded object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Authentication;
using Ibt.Ortc.Api;
using Ibt.Ortc.Api.Extensibility;
using Utilizr;
using Utilizr.Async;
using Utilizr.Logging;
using Utilizr.Rest;
using CyleRia.Api;
using CyleRia.Api.Requests;
using Utilizr.Conversion;

namespace SharedDesktop.Realtime
{
    public class RTMClient
    {
        /// <summary>
        /// Sent as the application key in every Connect call in StartConnection.
        /// </summary>
        private string app_key = "YOUR_ORTC_APP_KEY";
        private AppState _appState;
        private Ortc _api;
        private OrtcClient _client;

        /// <summary>
        /// The client is created and its handlers are attached here, but no connection is opened
        /// until StartConnectionIfValid is called.
        /// </summary>
        public RTMClient(AppState appState)
        {
            _appState = appState;
            _api = new Ortc();
            var factory = _api.LoadOrtcFactory("");
            _client = factory.CreateClient();
            _client.ClusterUrl = "http://ortc-developers.realtime.co/server/2.1/";
            _client.OnConnected += ClientOnOnConnected;
            _client.OnDisconnected += ClientOnOnDisconnected;
            // Client exceptions are only logged, and no reconnect is attempted here.
            _client.OnException += (sender, exception) =>
            {
                Log.Exception("PUSH", exception);
                Log.Error("PUSH", exception.Message);
            };
        }

        /// <summary>
        /// Matched by reflection in the subscribe callback, not raised by name. The handler type is
        /// selected only if its Invoke takes one parameter of exactly the decoded message's runtime
        /// type.
        /// </summary>
        public event MessageHandler<RefreshAccountMessage> RefreshAccount;

        /// <summary>
        /// Reports false when the client is null, instead of throwing.
        /// </summary>
        public bool IsConnected
        {
            get { return (_client?.IsConnected).GetValueOrDefault(); }
        }

        private void ClientOnOnDisconnected(object sender)
        {
            Log.Info("PUSH", "Client disconnected");
        }

        /// <summary>
        /// Runs on each connect and reads the channel fresh from ApiCredentials, so a channel
        /// changed since the last connect is used.
        /// </summary>
        private void ClientOnOnConnected(object sender)
        {
            string channel = Loadable<ApiCredentials>.Instance.PushChannel;
            Log.Info("PUSH", "Connected, subscribing to {0}", channel);
            // The early return avoids subscribing twice to a channel across reconnects.
            if (_client.IsSubscribed(channel))
            {
                Log.Info("PUSH", "Already subscribed");
                return;
            }

            _client.Subscribe(channel, true, (o, ch, message) =>
            {
                try
                {
                    Log.Info("PUSH", "Message recieved: {0}", message);
                    // Unknown message types come back as null. msg.GetType() in the filter below
                    // then throws, and the outer catch logs the error.
                    object msg = MessageFactory.DeserialiseMessage(message);

                    //loop all events with the correct data type, invoke if there is a subscriber
                    var events = this.GetType().GetEvents().Where(e => e.EventHandlerType.GetMethod("Invoke").GetParameters().Length == 1 &&
                                                                    e.EventHandlerType.GetMethod("Invoke").GetParameters()[0].ParameterType == msg.GetType());
                    foreach (var ev in events)
                    {
                        //http://stackoverflow.com/a/5822464/997269
                        try
                        {
                            // A field-like event has a private backing field with the event's own
                            // name, and its value is the combined delegate. With no subscriber the
                            // field is null, so the Invoke below throws, and that error is logged
                            // per event without stopping the loop.
                            FieldInfo field = this.GetType()
                                .GetField(ev.Name, BindingFlags.Instance | BindingFlags.NonPublic);
                            object realvalue = field.GetValue(this);
                            ev.EventHandlerType.GetMethod("Invoke").Invoke(realvalue, new object[] { msg });
                        }
                        catch (Exception e)
                        {
                            Log.Exception("PUSH", e);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Exception("PUSH", e);
                }
            });
        }

        /// <summary>
        /// Any of three conditions triggers one GetPushTokenRequest: an empty token, an empty
        /// channel, or less than 48 hours left. For example, an expiry 36 hours away gives 129,600
        /// seconds, which is under 172,800, so a refresh happens. An expiry that has already passed
        /// gives a negative span and also triggers a refresh.
        /// </summary>
        private void CheckAndRefreshAuthToken()
        {
            bool refreshNeeded = false;

            //check we have a token
            if (String.IsNullOrEmpty(Loadable<ApiCredentials>.Instance.EncryptedPushToken))
                refreshNeeded = true;

            //check we have a channel
            if (String.IsNullOrEmpty(Loadable<ApiCredentials>.Instance.PushChannel))
                refreshNeeded = true;

            //check if the expiry date is close
            if (!refreshNeeded)
            {
                // The expiry check is skipped when a refresh is already needed, because the stored
                // expiry is not used then.
                int nowUnix = DateTime.UtcNow.ToUnixTimestamp();
                int secondsRemaining = Loadable<ApiCredentials>.Instance.PushTokenExpiryTimestamp - nowUnix;
                var expiryTs = TimeSpan.FromSeconds(secondsRemaining);
                if (expiryTs < TimeSpan.FromHours(48))
                    refreshNeeded = true;
            }

            //fetch a new one
            if (refreshNeeded)
            {
				//this will causes both credentials and settings to be refreshed, and thus hopefully a valid ptoken returned
				_appState.APIClient.ExecuteRequest(new GetPushTokenRequest());
			}
        }

        //stop after a CloseConnection from the server
        public void StopConnection()
        {
            _client.Disconnect();
        }

        //start after a CloseConnection from the server and every startup
        private void StartConnection()
        {
            // Dropping an existing connection first means the Connect below always starts from a
            // disconnected client.
            if (_client.IsConnected)
                _client.Disconnect();

            //execute this in a different thread, because of the possible request and the fact it's hard to cope with it not completing in the main thread sometimes
            AsyncHelper.BeginExecute(CheckAndRefreshAuthToken, ar =>
            {
                try
                {
                    // EndExecute comes first so an exception from the token check surfaces in the
                    // catch. In that case Connect is skipped.
                    AsyncHelper.EndExecute(ar);

                    //once we have a token, establish the connection
                    _client.Connect(app_key, Loadable<ApiCredentials>.Instance.PushToken().ToUnsecureString());
                }
                catch (Exception e)
                {
                    Log.Exception("PUSH", e);
                    Log.Info("PUSH", "Not starting realtime connection due to error retrieving auth token");
                }
            });

        }

        /// <summary>
        /// The only public way to start the connection. When the user is not logged in it does
        /// nothing.
        /// </summary>
        public void StartConnectionIfValid()
        {
            if (_appState.IsLoggedIn)
                StartConnection();
        }
    }
}
