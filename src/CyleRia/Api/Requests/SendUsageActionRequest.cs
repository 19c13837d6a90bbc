/*
 * Posts one usage action and its status to usage/action, and the reply has no typed result.
 */
using Utilizr.Rest;

namespace CyleRia.Api.Requests
{
    public class SendUsageActionRequest : AbstractRequest<BaseResponse>
    {
        /// <summary>
        /// Both values are set here, so every instance is created with an action and a status.
        /// </summary>
        public SendUsageActionRequest(UsageAction action, UsageStatus status)
        {
            this.action = action;
            this.status = status;
        }

        public UsageAction action { get; set; }
        public UsageStatus status { get; set; }

        public override string Endpoint
        {
            get { return "usage/action"; }
        }

        public override RequestMethod Method
        {
            get { return RequestMethod.POST; }
        }
    }
}
