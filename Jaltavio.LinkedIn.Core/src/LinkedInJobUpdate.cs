/*
 * Carries a job network update with the position, the company name, the poster's profile and a
 * link, plus the inherited type and timestamp.
 */
namespace Jaltavio.LinkedIn.Core
{
	public class LinkedInJobUpdate : LinkedInNetworkUpdate
	{
        public string Id { get; set; }

        public string Position { get; set; }

        public string Company { get; set; }

        public LinkedInProfile JobPoster { get; set; }

        public string Url { get; set; }
	}
}
