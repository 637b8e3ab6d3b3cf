/*
 * Shared base for network update kinds, giving each one a type tag and a timestamp.
 */
using System;

namespace Jaltavio.LinkedIn.Core
{
	public abstract class LinkedInNetworkUpdate
	{
        public LinkedInNetworkUpdateType Type { get; set; }

        public DateTime Timestamp { get; set; }		
	}
}
