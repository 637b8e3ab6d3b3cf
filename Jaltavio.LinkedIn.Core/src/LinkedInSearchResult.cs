using System.Xml.Serialization;
using Jaltavio.OAuth.Core;

namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// Represents a search request result
    /// </summary>
    public class LinkedInSearchResult
    {
        /// <summary>
        /// Total number of people matching the search query.
        /// </summary>
        public int? Total { set; get; }

        /// <summary>
        /// The current position of the people pointer
        /// </summary>
        public int? Start { set; get; }

        /// <summary>
        /// The request number of people requested by the count parameter of the command. Will not be higher than 500.
        /// </summary>
        public int? Count { set; get; }

        /// <summary>
        /// The people returned by the query
        /// </summary>
        public LinkedInProfile[] People { set; get; }
    }
}
