// Stand-in for Spring.NET's GenericApplicationContext (Spring.NET is not served by any registry):
// holds object definitions (id and type) and creates the objects on Refresh.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Spring.Context.Support
{
    public class GenericApplicationContext : IApplicationContext
    {
        private readonly List<KeyValuePair<string, Type>> _definitions = new List<KeyValuePair<string, Type>>();
        private readonly OrderedDictionary _objects = new OrderedDictionary();

        internal void RegisterObjectDefinition(string id, Type type)
        {
            _definitions.Add(new KeyValuePair<string, Type>(id, type));
        }

        /// <summary>
        /// Creates one instance of each defined object, in definition order.
        /// </summary>
        public void Refresh()
        {
            _objects.Clear();
            foreach (var definition in _definitions)
            {
                _objects.Add(definition.Key, Activator.CreateInstance(definition.Value));
            }
        }

        public IDictionary GetObjectsOfType(Type type)
        {
            var result = new OrderedDictionary();
            foreach (DictionaryEntry entry in _objects)
            {
                if (type.IsInstanceOfType(entry.Value))
                {
                    result.Add(entry.Key, entry.Value);
                }
            }
            return result;
        }
    }
}
