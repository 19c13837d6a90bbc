using System.Collections.Generic;
using Newtonsoft.Json;
using CyleRia.Api.Requests;

namespace CyleRia.Api
{
    /// <summary>
    /// Every reply is { meta, messages, data }; data carries the account's user and plan next to
    /// the request's own result.
    /// </summary>
    public class BaseResponse<T> : IBaseResponse
    {
        public Meta meta { get; set; }
        public List<Message> messages { get; set; }
        public ResponseData<T> data { get; set; }

        [JsonIgnore]
        public IData idata { get { return data; } }

        [JsonIgnore]
        public T Result { get { return data == null ? default(T) : data.result; } }
    }

    public class BaseResponse : BaseResponse<object>
    {
    }

    public class ResponseData<T> : IData
    {
        public GetUserResponse user { get; set; }
        public GetVersionResponse versions { get; set; }
        public GetPlanResponse plan { get; set; }
        public T result { get; set; }
    }
}
