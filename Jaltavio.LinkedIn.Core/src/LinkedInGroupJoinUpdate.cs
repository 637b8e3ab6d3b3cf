using System.Xml.Serialization;
using System.Xml.XPath;
using Jaltavio.OAuth.Core;

namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// Represents a linkedin network update about join user to group
    /// </summary>
    public class LinkedInGroupJoinUpdate : LinkedInNetworkUpdate
    {
        /// <summary>
        /// The member who joined the group this update reports.
        /// </summary>
        public LinkedInProfile Person { set; get; }
    }
}
