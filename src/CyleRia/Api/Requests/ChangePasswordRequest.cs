/*
 * Posts a new password to account/password; the reply has only the common fields, with no typed
 * result.
 */
using Utilizr.Rest;

namespace CyleRia.Api.Requests
{
    public class ChangePasswordRequest : AbstractRequest<BaseResponse>
    {
        public string password { get; set; }

        public override string Endpoint
        {
            get { return "account/password"; }
        }

        public override RequestMethod Method
        {
            get { return RequestMethod.POST; }
        }
    }
}
