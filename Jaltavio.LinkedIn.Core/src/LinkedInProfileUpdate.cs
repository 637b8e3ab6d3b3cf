using System.Xml.Serialization;
using System.Xml.XPath;
using Jaltavio.OAuth.Core;

namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// Represents a linkedin network update about profile changed
    /// </summary>
    public class LinkedInProfileUpdate : LinkedInNetworkUpdate
    {
        /// <summary>
        /// The member whose profile changed in this update.
        /// </summary>
        public LinkedInProfile Person { set; get; }
    }
}
