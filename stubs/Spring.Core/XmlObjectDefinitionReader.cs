// Stand-in for Spring.NET's XmlObjectDefinitionReader (Spring.NET is not served by any registry):
// reads <objects><object id=".." type=".."/></objects> files into a GenericApplicationContext.
using System;
using System.Xml.Linq;
using Spring.Context.Support;

namespace Spring.Objects.Factory.Xml
{
    public class XmlObjectDefinitionReader
    {
        private readonly GenericApplicationContext _context;

        public XmlObjectDefinitionReader(GenericApplicationContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Registers each object element's id and type; an unknown type throws.
        /// </summary>
        public void LoadObjectDefinitions(string[] files)
        {
            foreach (var file in files)
            {
                foreach (var element in XDocument.Load(file).Root.Elements())
                {
                    if (element.Name.LocalName != "object") continue;
                    _context.RegisterObjectDefinition((string)element.Attribute("id"), Type.GetType((string)element.Attribute("type"), true));
                }
            }
        }
    }
}
