using Utilizr;
using Utilizr.Info;
using System.IO;

namespace CyleRia
{
    /// <summary>
    /// Holds the OpenVPN certificate and IPSec shared secret on disk in certs.jdat.
    /// </summary>
    public class VpnSecrets : Loadable<VpnSecrets>
    {
        public VpnSecrets()
        {

        }

        public string OpenVpnCertificate { get; set; }
        public string IPSecSharedSecret { get; set; }

        /// <summary>
        /// No transform is applied, so the secrets are written in the same form the serializer
        /// produces, to a file that only its owner may read or write.
        /// </summary>
        protected override string CustomDesializeStep(string source)
        {
            return source;
        }

        protected override string CustomSerializeStep(string source)
        {
            File.Open(getLoadPath(), FileMode.OpenOrCreate).Dispose();
            File.SetUnixFileMode(getLoadPath(), UnixFileMode.UserRead | UnixFileMode.UserWrite);
            return source;
        }

        protected override string getLoadPath()
        {
            return System.IO.Path.Combine(AppInfo.DataDirectory, "certs.jdat");
        }
    }
}
