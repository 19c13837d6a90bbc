using System.Collections.Generic;
using System.Linq;

namespace CyleRia.Api.Requests
{
    public class GetVersionRequest : AbstractRequest<BaseResponse<GetVersionResponse>>
    {
        public override string Endpoint
        {
            get { return "version"; }
        }
    }

    /// <summary>
    /// The latest version of each release stream.
    /// </summary>
    public class GetVersionResponse : List<VersionItem>
    {
        /// <summary>
        /// Null when the server names no version for that stream.
        /// </summary>
        public VersionItem GetItemByReleaseStream(string releaseStream)
        {
            return this.FirstOrDefault(i => i.releaseStream == releaseStream);
        }
    }

    public class VersionItem
    {
        public string releaseStream { get; set; }
        public string version { get; set; }
        public string url { get; set; }
    }
}
