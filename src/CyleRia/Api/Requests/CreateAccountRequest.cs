/*
 * Posts a name, email, password, language and challenge token to "account" to open an account. The
 * reply's result holds an authToken string.
 */
using Utilizr.Rest;

namespace CyleRia.Api.Requests
{
    public class CreateAccountRequest : AbstractRequest<BaseResponse<CreateAccountResponse>>
    {
        public string name { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string language { get; set; }
        /// <summary>
        /// The value comes from GetAccountChallengeResponse.
        /// </summary>
        public string challengeToken { get; set; }

        public override string Endpoint
        {
            get { return "account"; }
        }

        public override RequestMethod Method
        {
            get { return RequestMethod.POST; }
        }
    }

    public class CreateAccountResponse
    {
        public string authToken { get; set; }
    }
}
