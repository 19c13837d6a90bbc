/*
 * Posts the password and a device name to "auth"; the reply's result carries a token string.
 */
using Utilizr.Rest;

namespace CyleRia.Api.Requests
{
    public class AuthRequest : AbstractRequest<BaseResponse<AuthResponse>>
    {
        public string password { get; set; }
        public string deviceName { get; set; }

        public override string Endpoint
        {
            get { return "auth"; }
        }

        public override RequestMethod Method
        {
            get { return RequestMethod.POST; }
        }
    }

    public class AuthResponse
    {
        public string token { get; set; }
    }
}
