using System.Xml.Serialization;
using System.Xml.XPath;
using Jaltavio.OAuth.Core;

namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// Represents a linkedin network update about status changed
    /// </summary>
    public class LinkedInStatusUpdate : LinkedInNetworkUpdate
    {
        /// <summary>
        /// The member whose status changed in this update.
        /// </summary>
        public LinkedInProfile Person { set; get; }
    }
}
