using System.Xml.Serialization;
using System.Xml.XPath;
using Jaltavio.OAuth.Core;

namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// Represents a linkedin network update about new picture
    /// </summary>
    public class LinkedInPictureUpdate : LinkedInNetworkUpdate
    {
        /// <summary>
        /// Address of the new picture, held apart from Person's own fields.
        /// </summary>
        public string PictureUrl { set; get; }
        public LinkedInProfile Person { set; get; }
    }
}
