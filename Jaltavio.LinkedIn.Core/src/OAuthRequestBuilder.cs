using System;
using System.Collections.Generic;
using System.Linq;

namespace Jaltavio.OAuth.Core
{
    /// <summary>
    /// An OAuth request onto which request builders write their query parameters.
    /// </summary>
    public class OAuthRequestBuilder
    {
        private readonly string _url;
        private readonly List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        public OAuthRequestBuilder(string url)
        {
            _url = url;
        }

        public void AddParam(string name, string value)
        {
            _parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// The request URL with the parameters as its query string, in the order they were added,
        /// each name and value URL-encoded.
        /// </summary>
        public string RequestUrl
        {
            get
            {
                if (_parameters.Count == 0) return _url;
                return _url + "?" + string.Join("&", _parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)).ToArray());
            }
        }
    }
}
