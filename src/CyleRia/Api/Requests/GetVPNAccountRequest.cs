/*
 * Reads the VPN username and password with GET from vpn/account, both as plain strings.
 */
namespace CyleRia.Api.Requests
{
    public class GetVPNAccountRequest : AbstractRequest<BaseResponse<GetVPNAccountResponse>>
    {
        public override string Endpoint
        {
            get { return "vpn/account"; }
        }
    }

    public class GetVPNAccountResponse
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}
