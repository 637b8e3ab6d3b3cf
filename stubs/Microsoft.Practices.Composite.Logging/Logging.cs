// Stand-in for Prism's logging (Microsoft.Practices.Composite.Logging), which no registry serves:
// the logger interface, its category and priority, and a logger that writes through
// System.Diagnostics.Trace.
using System.Diagnostics;
using System.Globalization;

namespace Microsoft.Practices.Composite.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public class TraceLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1}): {2}", category, priority, message));
        }
    }
}
