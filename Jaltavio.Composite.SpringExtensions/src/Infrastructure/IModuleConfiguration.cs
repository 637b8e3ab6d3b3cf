using Spring.Context;

namespace Jaltavio.Norvabex.Infrastructure
{
    /// <summary>
    /// A sub module that creates its own application context. See ModuleLoader.CreateModule.
    /// </summary>
    public interface IModuleConfiguration
    {
        /// <summary>
        /// Creates the module's context under <paramref name="parentContext"/>.
        /// </summary>
        void CreateContext(IApplicationContext parentContext);
    }
}
