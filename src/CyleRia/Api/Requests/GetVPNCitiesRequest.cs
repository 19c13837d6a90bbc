/*
 * Reads vpn/cities with GET; the result is a JSON array deserialised straight into a list of
 * VPNCity.
 */
namespace CyleRia.Api.Requests
{
    public class GetVPNCitiesRequest : AbstractRequest<BaseResponse<GetVPNCitiesResponse>>
    {
        public override string Endpoint
        {
            get { return "vpn/cities"; }
        }
    }

    public class GetVPNCitiesResponse : System.Collections.Generic.List<VPNCity>
    {
    }
}
