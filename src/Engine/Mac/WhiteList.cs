/*
 * Holds a list of strings that Loadable persists to whitelist.jdat under the app data directory.
 */
using System.Collections.Generic;
using System.IO;
using Utilizr;
using Utilizr.Info;
using Newtonsoft.Json;
using Utilizr.Logging;
using System.Security.Cryptography;

namespace Engine.Mac
{
    public class WhiteList: Loadable<WhiteList>
    {
        public List<string> Items { get; protected set; } = new List<string>();

        public WhiteList()
        {
        }

        /// <summary>
        /// Both custom steps return their input unchanged, so the text is written and read without
        /// any extra transformation.
        /// </summary>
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
            return Path.Combine(AppInfo.DataDirectory, "whitelist.jdat");
        }
    }
}
