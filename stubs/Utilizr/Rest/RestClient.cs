// Stand-in for the maker's REST client (Utilizr.Rest): sends JSON requests over HTTP to a base URL.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace Utilizr.Rest
{
    public enum RequestMethod
    {
        GET,
        POST,
    }

    public class RestResponse
    {
        public int StatusCode { get; set; }
        public string Content { get; set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
    }

    public class RestClient
    {
        public class AuthErrorEventArgs : EventArgs
        {
            public AuthErrorEventArgs(int statusCode, string message)
            {
                StatusCode = statusCode;
                Message = message;
            }

            public int StatusCode { get; private set; }
            public string Message { get; private set; }
        }

        // A pooled connection is dropped after 5 s idle, before the server drops it (15 s after a
        // request), so no request goes out on a connection that the server is closing.
        static readonly HttpClient Http = new HttpClient(new SocketsHttpHandler { PooledConnectionIdleTimeout = TimeSpan.FromSeconds(5) }) { Timeout = TimeSpan.FromSeconds(30) };

        public RestClient(string serviceUrl)
        {
            ServiceUrl = serviceUrl;
        }

        public string ServiceUrl { get; set; }

        public event EventHandler<AuthErrorEventArgs> AuthenticationError;

        // GET sends no body; other methods send the body serialised as JSON.
        protected RestResponse Send(RequestMethod method, string endpoint, object body, IDictionary<string, string> headers)
        {
            var message = new HttpRequestMessage(new HttpMethod(method.ToString()), ServiceUrl.TrimEnd('/') + "/" + endpoint.TrimStart('/'));
            foreach (var header in headers)
            {
                if (header.Value != null)
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (method != RequestMethod.GET && body != null)
                message.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            using (var response = Http.Send(message))
            {
                return new RestResponse
                {
                    StatusCode = (int)response.StatusCode,
                    Content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult()
                };
            }
        }

        protected virtual void OnAuthenticationError(AuthErrorEventArgs args)
        {
            var handler = AuthenticationError;
            if (handler != null)
                handler(this, args);
        }
    }
}
