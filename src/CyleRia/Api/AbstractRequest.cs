using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Utilizr.Rest;

namespace CyleRia.Api
{
    /// <summary>
    /// A request's public properties form its JSON body; Endpoint is relative to the service URL.
    /// </summary>
    public abstract class AbstractRequest<T> where T : IBaseResponse
    {
        [JsonIgnore]
        public abstract string Endpoint { get; }

        [JsonIgnore]
        public virtual RequestMethod Method
        {
            get { return RequestMethod.GET; }
        }

        public IAsyncResult Execute(APIClient client)
        {
            return client.BeginExecuteRequest(this);
        }

        /// <summary>
        /// Waits for the request and rethrows its own exception, e.g. an ApiException.
        /// </summary>
        public T EndExecute(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }
    }
}
