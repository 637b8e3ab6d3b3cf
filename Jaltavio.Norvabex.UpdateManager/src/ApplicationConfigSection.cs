/*
 * Exposes the section's "Application" entries as an ApplicationElementCollection, or null if the
 * stored value is another type.
 */
using System.Configuration;

namespace Jaltavio.Norvabex.UpdateManager
{
    public class ApplicationConfigSection : ConfigurationSection
    {
        [ConfigurationProperty("Application")]
        public ApplicationElementCollection Applications
        {
            get
            {
                return this["Application"] as ApplicationElementCollection;
            }
        }
    }
}
