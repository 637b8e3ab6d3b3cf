using System.Xml.Serialization;
using System.Xml.XPath;
using Jaltavio.OAuth.Core;

namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// Represents a linkedin network updates
    /// </summary>
    public class LinkedInNetworkUpdates
    {
        /// <summary>
        /// Holds the updates of mixed kinds; each element may be any subclass of
        /// LinkedInNetworkUpdate.
        /// </summary>
        public LinkedInNetworkUpdate[] Updates { set; get; }
    }

    
}
