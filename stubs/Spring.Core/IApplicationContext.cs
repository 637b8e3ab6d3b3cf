// Stand-in for Spring.NET's IApplicationContext (Spring.NET is not served by any registry):
// only the member that the project calls.
using System;
using System.Collections;

namespace Spring.Context
{
    public interface IApplicationContext
    {
        /// <summary>
        /// Every object of the context that is assignable to <paramref name="type"/>, keyed by its id.
        /// </summary>
        IDictionary GetObjectsOfType(Type type);
    }
}
