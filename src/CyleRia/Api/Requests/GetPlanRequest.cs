/*
 * Reads the account's plan with GET from "plan". GetPlanResponse is also the shape of the plan
 * field in every reply's data.
 */
namespace CyleRia.Api.Requests
{
    public class GetPlanRequest : AbstractRequest<BaseResponse<GetPlanResponse>>
    {
        public override string Endpoint
        {
            get { return "plan"; }
        }
    }

    /// <summary>
    /// expiry is sent in UTC.
    /// </summary>
    public class GetPlanResponse
    {
        public string name { get; set; }
        public string planCode { get; set; }
        public double discountPercentage { get; set; }
        public System.DateTime expiry { get; set; }
    }
}
