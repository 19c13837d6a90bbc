namespace CyleRia.Api.Requests
{
    public class GetAccountChallengeRequest : AbstractRequest<BaseResponse<GetAccountChallengeResponse>>
    {
        public override string Endpoint
        {
            get { return "account/challenge"; }
        }
    }

    /// <summary>
    /// A single-use token that the following CreateAccountRequest must carry.
    /// </summary>
    public class GetAccountChallengeResponse
    {
        public string challengeToken { get; set; }
    }
}
