using System.Xml.Serialization;
using System.Xml.XPath;
using Jaltavio.OAuth.Core;

namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// Represents a linkedin network update about some connections
    /// </summary>
    public class LinkedInConnectionUpdate : LinkedInNetworkUpdate
    {
        /// <summary>
        /// The member whose connections this update reports.
        /// </summary>
        public LinkedInProfile Person { set; get; }
        /// <summary>
        /// The connections reported with Person; it may list more than one profile.
        /// </summary>
        public LinkedInProfile[] Connections { set; get; }
    }
}
