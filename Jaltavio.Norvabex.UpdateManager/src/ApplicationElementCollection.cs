/*
 * Lets the configuration system create ApplicationElement entries for the Application section and
 * keys each entry by its name.
 */
using System.Configuration;

namespace Jaltavio.Norvabex.UpdateManager
{
    public class ApplicationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ApplicationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ApplicationElement)element).Name;
        }
    }
}
