/*
 * Describes a POST request to the billing/ios endpoint that carries a user id, app id, receipt and
 * currency code. Its reply is wrapped in BaseResponse and holds a single result string.
 */
using Newtonsoft.Json;
using Utilizr.Rest;
using Utilizr.Info;

namespace CyleRia.Api.Requests
{
    public class InAppPurchaseRequest : AbstractRequest<BaseResponse<InAppPurchaseResponse>>
    {
        public InAppPurchaseRequest()
        {

        }

        public string userId { get; set; }
        public string appId { get; set; }
        public string receipt { get; set; }
        public string currencyCode { get; set; }

        public override string Endpoint
        {
            get { return "billing/ios"; }
        }

        public override Utilizr.Rest.RequestMethod Method
        {
            get { return RequestMethod.POST; }
        }
    }


    public class InAppPurchaseResponse
    {
        public InAppPurchaseResponse()
        {
            
        }

        public string result { get; set; }
    }
}
