namespace CyleRia.Api.Requests
{
    public class GetPushTokenRequest : AbstractRequest<BaseResponse<GetPushTokenResponse>>
    {
        public override string Endpoint
        {
            get { return "push/token"; }
        }
    }

    /// <summary>
    /// The realtime messaging token, its remaining lifetime in seconds and the account's channel.
    /// </summary>
    public class GetPushTokenResponse
    {
        public string authToken { get; set; }
        public int remainingTtl { get; set; }
        public string channelName { get; set; }
    }
}
