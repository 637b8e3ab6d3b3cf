/*
 * Plain data holder for a member profile, made of text fields plus separate lists of positions and
 * educations.
 */
using System.Collections.Generic;

namespace Jaltavio.LinkedIn.Core
{
    public class LinkedInProfile
    {
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Headline { get; set; }

        public string LocationName { get; set; }

        public string LocationCountryCode { get; set; }

        public string Industry { get; set; }

        public string Summary { get; set; }

        public string PublicProfileUrl { get; set; }

        public string PictureUrl { get; set; }

        /// <summary>
        /// The setter is private and the constructor creates both lists, so callers add items to
        /// them instead of replacing them, and the lists are never null.
        /// </summary>
        public List<LinkedInPosition> Positions { get; private set; }

        public List<LinkedInEducation> Educations { get; private set; }

        public LinkedInProfile() {
            Positions = new List<LinkedInPosition>();
            Educations = new List<LinkedInEducation>();
        }
    }
}
