using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Spring.Context;
using Spring.Context.Support;
using Spring.Objects.Factory.Xml;
using Jaltavio.Norvabex.Infrastructure;
using Jaltavio.Norvabex.Infrastructure.View;

namespace Jaltavio.Composite.SpringExtensions.Modules
{
    /// <summary>
    /// Loads configuration files for sub modules and creates the appropriate application context
    /// </summary>
  [Serializable]
  public class ModuleLoader
  {
    /// <summary>
    /// List of assembly names to load  
    /// </summary>
    public List<string> SearchFilters { get; set; }

    /// <summary>
    /// Option on how to load directories. Default is TopDirectoryOnly
    /// </summary>
    public SearchOption SearchOption { get; set; }

    /// <summary>
    /// Default Constructor
    /// </summary>
    public ModuleLoader()
    {
      // Starts empty, so LoadAssemblies is given its pattern directly rather than drawing on this
      // list.
      SearchFilters = new List<string>();
      SearchOption = SearchOption.TopDirectoryOnly;
    }

    /// <summary>
    /// Use this constructor to supply the search patterns used when loading assemblies.
    /// For example: new ModuleLoader(new List<string> { "*Module.dll", "*Extension.dll" }
    /// Will load all assembles that end with "Module.dll"
    /// </summary>
    /// <param name="searchFilters">List of assembly name patterns</param>
    public ModuleLoader(List<string> searchFilters)
    {
      // The list is kept as given, not copied; a null list is stored as null.
      SearchFilters = searchFilters;
      SearchOption = SearchOption.TopDirectoryOnly;
    }

    /// <summary>
    /// Loads Spring.NET configuration files and creates an application context for the sub module to run.
    /// </summary>
    /// <param name="configs">List of Spring configuration (XML) files</param>
    public void LoadConfigs(string[] configs)
    {
      var context = new GenericApplicationContext();
      var reader = new XmlObjectDefinitionReader(context);
      // Definitions must all be read before Refresh, which instantiates the configured objects; a
      // file that fails to parse stops the load before anything is registered.
      reader.LoadObjectDefinitions(configs);
      context.Refresh();
      // Registering makes this context reachable through ContextRegistry, which is where
      // SpringContainer's default constructor looks for one.
      ContextRegistry.RegisterContext(context);
    }

    /// <summary>
    /// Initializes each module by instantiating it and calling CreateContext.
    /// Each sub module that implements IModuleConfiguration creates a context for that module
    /// </summary>
    /// <param name="moduleTypeName">Type to be instantiated. Must be assembly dot type name</param>
    public void CreateModule(IApplicationContext parentContext, string moduleTypeName)
    {
      if (string.IsNullOrEmpty(moduleTypeName)) return;

      // Passing true makes an unresolvable name throw instead of returning null; the type also
      // needs a public parameterless constructor.
      var instance = Activator.CreateInstance(Type.GetType(moduleTypeName, true));
      var module = instance as IModuleConfiguration;

      // A type that does not implement IModuleConfiguration is still instantiated but is then
      // silently ignored.
      if (module != null)
      {
        module.CreateContext(parentContext);
      }
    }

    /// <summary>
    /// Loads an assembly into the current application domain.
    /// </summary>
    /// <param name="path">Path to the assembly</param>
    /// <param name="filter">
    /// Name of the file to load.
    /// For example: new ModuleLoader().LoadAssemblies(AppDomain.CurrentDomain.BaseDirectory, "*.dll");
    /// Would attempt to load all dlls in the BaseDirectory of the current AppDomain.
    /// </param>
    public void LoadAssemblies(string path, string filter)
    {
      // An empty result simply loads nothing; a missing directory throws.
      var assemblyNames = Directory.GetFiles(path, filter, SearchOption);

      foreach (string name in assemblyNames)
      {
        var assemblyInfo = new FileInfo(name);
        // Example: "Orders.Module.dll" gives "Orders.Module". Replace removes every occurrence of
        // the extension text, not only the trailing one.
        var nameWithoutExtension = assemblyInfo.Name.Replace(assemblyInfo.Extension, string.Empty);
        // Loads by assembly name, not by path, so the file is found only if it lies in a probing
        // location of this domain.
        var assembly = AppDomain.CurrentDomain.Load(nameWithoutExtension);
        // Request and response subtypes are registered per assembly, so message types from modules
        // loaded later are picked up as each one loads.
        KnownTypeProvider.RegisterDerivedTypesOf<Jaltavio.Norvabex.Infrastructure.ServiceContracts.Requests.Request>(assembly);
        KnownTypeProvider.RegisterDerivedTypesOf<Jaltavio.Norvabex.Infrastructure.ServiceContracts.Responses.Response>(assembly);
      }
    }
  }
}
