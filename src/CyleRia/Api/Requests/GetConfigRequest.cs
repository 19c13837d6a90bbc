/*
 * Reads "config" with the default GET method; the result carries a secret, a certificate and a
 * licence key as strings.
 */
namespace CyleRia.Api.Requests
{
    public class GetConfigRequest : AbstractRequest<BaseResponse<GetConfigResponse>>
    {
        public override string Endpoint
        {
            get { return "config"; }
        }
    }

    public class GetConfigResponse
    {
        public string Secret { get; set; }
        public string Certificate { get; set; }
        public string LicenceKey { get; set; }
    }
}
