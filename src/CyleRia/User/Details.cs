/*
 * Persists the user's id, name, email address, VPN user name and affiliate tracking data to
 * details.jdat in the data directory. It goes through the Loadable base and applies no transform
 * on serialize or deserialize.
 */
using Utilizr;
using Utilizr.Info;
using System.IO;
using CyleRia.Api.Requests;

namespace CyleRia.User
{
    public class Details : Loadable<Details>
    {
        public Details()
        {
           
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string VPNUsername { get; set; }
        public AffiliateTracking affiliateTracking { get; set; }

        protected override string CustomDesializeStep(string source)
        {
            return source;
        }

        protected override string CustomSerializeStep(string source)
        {
            return source;
        }

        protected override string getLoadPath()
        {
            return System.IO.Path.Combine(AppInfo.DataDirectory, "details.jdat");
        }
    }
}
