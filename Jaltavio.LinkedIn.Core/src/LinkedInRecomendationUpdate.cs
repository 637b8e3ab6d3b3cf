using System.Xml.Serialization;
using System.Xml.XPath;
using Jaltavio.OAuth.Core;

namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// Represents a linkedin network update about recomendation
    /// </summary>
    public class LinkedInRecomendationUpdate : LinkedInNetworkUpdate
    {
        /// <summary>
        /// The member this recommendation update refers to.
        /// </summary>
        public LinkedInProfile Person { set; get; }
    }
}
