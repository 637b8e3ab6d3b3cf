/*
 * Describes one job held on a profile; StartDate may stay null when no start date is known.
 */
using System;

namespace Jaltavio.LinkedIn.Core
{
	public class LinkedInPosition
	{
        public string Title { get; set; }

		public string Summary { get; set; }

        public DateTime? StartDate { get; set; }

        public bool IsCurrent { get; set; }

        public string Company { get; set; }
	}
}
