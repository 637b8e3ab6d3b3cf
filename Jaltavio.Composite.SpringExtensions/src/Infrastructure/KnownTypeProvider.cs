using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jaltavio.Norvabex.Infrastructure
{
    /// <summary>
    /// Collects the message types of loaded modules for WCF, which reads them through
    /// [ServiceKnownType("GetKnownTypes", typeof(KnownTypeProvider))].
    /// </summary>
    public static class KnownTypeProvider
    {
        private static readonly List<Type> m_KnownTypes = new List<Type>();

        /// <summary>
        /// Registers every concrete subtype of <typeparamref name="T"/> in the assembly, each once.
        /// </summary>
        public static void RegisterDerivedTypesOf<T>(Assembly assembly)
        {
            var types = assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract);
            foreach (var type in types)
            {
                if (!m_KnownTypes.Contains(type))
                {
                    m_KnownTypes.Add(type);
                }
            }
        }

        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return m_KnownTypes.ToArray();
        }
    }
}
