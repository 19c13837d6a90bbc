/*
 * Builds the brand's web addresses from Config.Instance.BrandUrl as subdomains and paths, maps
 * each SS_URL value to one of them, and opens it in the system browser. GoToWebsite opens the
 * address as is. LoginToWebsite appends a single sign-on token from ApiCredentials when one is
 * present and unexpired; otherwise it opens the plain address and starts an AutoLoginRequest
 * through the AppState's API client. Browser launch failures are logged, not thrown.
 */
using SharedDesktop.Brand;
using CyleRia.Api;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Utilizr.Logging;
using Utilizr.Info;
using Utilizr;
using Utilizr.Rest;
using Utilizr.Conversion;
using CyleRia;
using CyleRia.Api.Requests;

namespace SharedDesktop.Website
{
    public class Links
    {
        /// <summary>
        /// Used only to reach the API client when a fresh auto-login must be requested.
        /// </summary>
        AppState _appState;

        public Links(AppState appState)
        {
            _appState = appState;
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string HomeUrl
        {
            get { return string.Format("https://{0}", Config.Instance.BrandUrl); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string AccountUrl
        {
            get { return string.Format("https://my.{0}", Config.Instance.BrandUrl); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string ForgotPassword
        {
            get { return string.Format("https://login.{0}/forgotten-password", Config.Instance.BrandUrl); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string Signup
        {
            get { return string.Format("https://signup.{0}", Config.Instance.BrandUrl); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string Help
        {
            get { return string.Format("https://support.{0}", Config.Instance.BrandUrl); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string Upgrade
        {
            get { return string.Format("https://secure.{0}", Config.Instance.BrandUrl); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string Terms
        {
            get { return string.Format("https://www.{0}/terms", Config.Instance.BrandUrl); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string PrivacyPolicy
        {
            get { return string.Format("https://www.{0}/privacy", Config.Instance.BrandUrl); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string PostSignup
        {
            get { return string.Format("https://www.{0}/video", Config.Instance.BrandUrl); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string AddDevice
        {
            // The destination is escaped into a single query value, so its own "?pc=ADDDEV" stays
            // part of it rather than becoming a parameter of the login page.
            get { return string.Format("https://login.{0}/?destination={1}", Config.Instance.BrandUrl, Uri.EscapeDataString(string.Format("https://my.{0}/addons?pc=ADDDEV", Config.Instance.BrandUrl))); }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public string ContactSupport
        {
            get { return string.Format("https://support.{0}/#lb-contact", Config.Instance.BrandUrl); }
        }

        private string GetUrl(SS_URL url)
        {
            switch (url)
            {
                case SS_URL.HOME:
                    return HomeUrl;
                case SS_URL.ACCOUNT:
                    return AccountUrl;
                case SS_URL.FORGOT_PASSWORD:
                    return ForgotPassword;
                case SS_URL.UPGRADE:
                    return Upgrade;
                case SS_URL.HELP:
                    return Help;
                case SS_URL.SIGNUP:
                    return Signup;
                case SS_URL.TERMS:
                    return Terms;
                case SS_URL.PRIVACY:
                    return PrivacyPolicy;
                case SS_URL.POST_SIGNUP:
                    return PostSignup;
                case SS_URL.ADD_DEVICE:
                    return AddDevice;
                case SS_URL.CONTACT_SUPPORT:
                    return ContactSupport;
                // Any value without a case falls back to the home page.
                default:
                    return HomeUrl;
            }
        }

        public void GoToWebsite(SS_URL url)
        {
            string page = GetUrl(url);
            OpenBrowser(page);
        }

        public void LoginToWebsite(SS_URL url)
        {
            string page = GetUrl(url);
            LoginToWebsite(page);
        }

        private void LoginToWebsite(string url)
        {
            string ssoUrl = url;
            string token = ApiCredentials.Instance.SSOToken().ToUnsecureString();
            var expiry = ApiCredentials.Instance.SSOExpiryTimestamp.ToDateTime(DateTimeKind.Utc);
            string param = ApiCredentials.Instance.SSOQueryParam;
            // Default query key when the credentials supply none.
            param = string.IsNullOrEmpty(param) ? "?loginToken=" : param;
            if (url.Contains("?"))
                param = "&" + param.TrimStart('?');
            // A null token fails this test because the lifted comparison yields false; a missing
            // or expired token leaves the URL without a login parameter.
            if (token?.Length > 0 && expiry > DateTime.UtcNow)
            {
                // Escaped so characters in the token cannot break the query string.
                token = Uri.EscapeDataString(token);
                ssoUrl = string.Format("{0}{1}{2}", url, param, token);
            }
            OpenBrowser(ssoUrl);

            // After the plain page opens, a new login is requested in the background with no
            // callback.
            if (string.IsNullOrEmpty(token) || expiry < DateTime.UtcNow)
                _appState.APIClient.BeginExecuteRequest(new AutoLoginRequest(), null);
        }

        private void OpenBrowser(string url)
        {
            try
            {
                // On Mac, or for URLs longer than 256 characters, the URL goes through shell
                // execution; shorter URLs elsewhere are passed, quoted, to explorer.exe. For
                // example, a 300-character token URL takes the shell route.
                if (Platform.IsMac || url.Length > 256)
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                else
                    Process.Start(new ProcessStartInfo("explorer.exe", string.Format("\"{0}\"", url)));
            }
            catch (Exception ex)
            {
                // Launch failures are only logged, and callers receive no error.
                Log.Exception("WEBSITE", ex);
            }
        }
    }
}
