/*
 * Carries an answer network update with its id, title, author profile and link, plus the inherited
 * type and timestamp.
 */
namespace Jaltavio.LinkedIn.Core
{
    public class LinkedInAnswerUpdate : LinkedInNetworkUpdate
	{
        public string Id { get; set; }

        public string Title { get; set; }

        public LinkedInProfile Author { get; set; }

        public string Url { get; set; }
	}
}
