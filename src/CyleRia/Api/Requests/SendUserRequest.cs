/*
 * Extends the user lookup request so that it is sent as a POST. It also carries affiliate tracking
 * details: device OS, model and brand, an advertiser cookie and a visitor id.
 */
using Newtonsoft.Json;

namespace CyleRia.Api.Requests
{
    public class SendUserRequest : GetUserRequest
    {
        public SendUserRequest()
            : base()
        { }

        public AffiliateTracking affiliateTracking { get; set; }

        public override Utilizr.Rest.RequestMethod Method
        {
            get
            {
                return Utilizr.Rest.RequestMethod.POST;
            }
        }
    }

    public class AffiliateTracking
    {
        public AffiliateTracking()
        { }

        public string deviceOs { get; set; }
        public string deviceModel { get; set; }
        public string deviceBrand { get; set; }
        public string advertiserCookie { get; set; }
        public string visitorId { get; set; }
    }
}
