/*
 * Reads the signed-in user with GET. GetUserResponse is also the user field that every reply's
 * data carries.
 */
namespace CyleRia.Api.Requests
{
    public class GetUserRequest : AbstractRequest<BaseResponse<GetUserResponse>>
    {
        public override string Endpoint
        {
            get { return "user"; }
        }
    }

    public class GetUserResponse
    {
        public string id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public bool isLicenced { get; set; }
    }
}
