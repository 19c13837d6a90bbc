using Utilizr.Rest;

namespace CyleRia.Api.Requests
{
    public class AutoLoginRequest : AbstractRequest<BaseResponse<AutoLoginResponse>>
    {
        public override string Endpoint
        {
            get { return "auth/sso"; }
        }

        public override RequestMethod Method
        {
            get { return RequestMethod.POST; }
        }
    }

    /// <summary>
    /// A single sign-on token for the website, valid for ttl seconds, and the query parameter
    /// that carries it.
    /// </summary>
    public class AutoLoginResponse
    {
        public string token { get; set; }
        public string urlQuery { get; set; }
        public int ttl { get; set; }
    }
}
