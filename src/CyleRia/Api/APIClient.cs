/*
 * Sends typed requests to the account API and turns each reply into its response object.
 * ExecuteRequest adds version, email and token headers, passes the request to Send, deserialises
 * the JSON body, and on failure reports a 401 and throws. On success it runs the hooks registered
 * for that exact request type, then raises ResponseReceived. BeginExecuteRequest runs the same
 * path on a pool thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Utilizr;
using Utilizr.Conversion;
using Utilizr.Rest;

namespace CyleRia.Api
{
    /// <summary>
    /// Handlers get the deserialised response and the runtime type of the request that produced it.
    /// </summary>
    public delegate void ResponseReceivedHandler(object response, Type requestType);

    /// <summary>
    /// Sends requests to the account API. Every request carries the email address and the stored
    /// token; a 401 raises AuthenticationError and every failure throws an ApiException with the
    /// server's message.
    /// </summary>
    public class APIClient : RestClient
    {
        private Version _version;
        /// <summary>
        /// Several hooks may share a request type; they run in the order they were added.
        /// </summary>
        private List<KeyValuePair<Type, Action<object, object>>> _hooks = new List<KeyValuePair<Type, Action<object, object>>>();

        public APIClient(string url, Version version)
            : base(url)
        {
            _version = version;
        }

        public event ResponseReceivedHandler ResponseReceived;

        public string EmailAddress { get; set; }

        /// <summary>
        /// Kept in ApiCredentials, so a token stored by a login hook is sent on the next request.
        /// </summary>
        public SecureString Token
        {
            get { return Loadable<ApiCredentials>.Instance.Token(); }
            set { Loadable<ApiCredentials>.Instance.Token(value.ToUnsecureString()); }
        }

        /// <summary>
        /// The custom hooks of the request's type run before ResponseReceived.
        /// </summary>
        public T ExecuteRequest<T>(AbstractRequest<T> request) where T : IBaseResponse
        {
            // Token is read from ApiCredentials on every call; with nothing stored it yields an
            // empty string, so X-Token is sent empty.
            var headers = new Dictionary<string, string>
            {
                { "X-Client-Version", _version.ToString() },
                { "X-Email", EmailAddress },
                { "X-Token", Token.ToUnsecureString() },
            };
            var raw = Send(request.Method, request.Endpoint, request, headers);
            // An empty body leaves response null, and hooks, ResponseReceived and the caller all
            // receive that null.
            T response = string.IsNullOrEmpty(raw.Content) ? default(T) : JsonConvert.DeserializeObject<T>(raw.Content);

            if (!raw.IsSuccess)
            {
                // Server messages are joined one per line; with none, the text names the status,
                // e.g. "The server returned status 500".
                string message = response != null && response.messages != null && response.messages.Count > 0
                    ? string.Join(Environment.NewLine, response.messages.Select(m => m.message))
                    : string.Format("The server returned status {0}", raw.StatusCode);
                if (raw.StatusCode == 401)
                {
                    OnAuthenticationError(new AuthErrorEventArgs(raw.StatusCode, message));
                }
                throw new ApiException(raw.StatusCode, message);
            }

            // Matching is on the exact runtime type, so a hook for a base request type skips
            // subclasses. ToList copies the matches first, so a hook that adds a hook does not
            // break the loop.
            foreach (var hook in _hooks.Where(h => h.Key == request.GetType()).ToList())
            {
                hook.Value(request, response);
            }
            if (ResponseReceived != null)
            {
                ResponseReceived(response, request.GetType());
            }
            return response;
        }

        public IAsyncResult BeginExecuteRequest<T>(AbstractRequest<T> request, AsyncCallback callback = null) where T : IBaseResponse
        {
            var task = Task.Run(() => ExecuteRequest(request));
            if (callback != null)
            {
                // The callback runs whether the request succeeded or threw; the exception stays in
                // the task until EndExecute waits on it.
                task.ContinueWith(t => callback(t));
            }
            return task;
        }

        public void AddCustomRequestCompleteHook<TRequest, TResponse>(Action<TRequest, TResponse> hook)
        {
            // The casts run when the hook fires, so a TResponse unlike the real response type
            // throws InvalidCastException inside ExecuteRequest.
            _hooks.Add(new KeyValuePair<Type, Action<object, object>>(typeof(TRequest), (request, response) => hook((TRequest)request, (TResponse)response)));
        }
    }
}
