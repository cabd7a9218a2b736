using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// Named addresses from the "urls" file: pages the game opens, the server and the bundle
    /// store.
    /// </summary>
    public class Urls : IXmlInfo
    {
        private Dictionary<string, string> urls = new Dictionary<string, string>();

        public Urls(XElement xel)
        {
            Load(xel);
        }

        public void Load(XElement xel)
        {
            if (xel == null)
            {
                return;
            }

            foreach (var xurl in xel.Elements("url"))
            {
                urls[xurl.StringAttribute("name", string.Empty)] = xurl.StringAttribute("value", string.Empty);
            }
        }

        /// <summary>
        /// Returns an empty string for a name the file does not hold.
        /// </summary>
        public string Get(string name)
        {
            string url;
            if (urls.TryGetValue(name, out url))
            {
                return url;
            }
            return string.Empty;
        }

        public void OpenUrl(string name)
        {
            Application.OpenURL(Get(name));
        }
    }
}
