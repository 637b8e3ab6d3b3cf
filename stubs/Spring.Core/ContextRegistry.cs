// Stand-in for Spring.NET's ContextRegistry (Spring.NET is not served by any registry): holds the
// context registered last and hands it out.
using System;

namespace Spring.Context.Support
{
    public static class ContextRegistry
    {
        private static IApplicationContext _context;

        public static void RegisterContext(IApplicationContext context)
        {
            _context = context;
        }

        public static IApplicationContext GetContext()
        {
            if (_context == null)
            {
                throw new InvalidOperationException("No application context has been registered.");
            }
            return _context;
        }
    }
}
