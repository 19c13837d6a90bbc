/*
 * Holds brand settings read from brand.json in the application directory, with defaults for the
 * side-menu and list-highlight colours. Loading passes the file text through unchanged, but saving
 * always throws, so the file can't be written while the app runs.
 */
using System.IO;
using Utilizr;
using Utilizr.Info;

namespace SharedDesktop.Brand
{
    public class Config:Loadable<Config>
    {
        public string BrandName { get; set; }
        public string BrandDisplayName { get; set; }
        public string BrandUrl { get; set; }
        public string SideMenuBackground { get; set; } = "#3e3e41";
        public string ApiServiceUrl { get; set; }
        public string SdkUrl { get; set; }
        public string ListHighlightColor { get; set; }= "#29c3f6";

        protected override string CustomDesializeStep(string source)
        {
            return source;
        }

        protected override string CustomSerializeStep(string source)
        {
            throw new System.InvalidOperationException("Cannot write this config to disk in a live scenario");
        }

        protected override string getLoadPath()
        {
            return Path.Combine(AppInfo.AppDirectory, "brand.json");
        }
    }
}
