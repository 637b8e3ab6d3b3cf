/*
 * Puts an ISpringContainer behind the service locator base class, sending single lookups to the
 * container's Resolve and answering bulk lookups from every matching object in the wrapped Spring
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Jaltavio.Composite.SpringExtensions
{
  /// <summary>
  /// Adapter for the Spring ServiceLocator. See also <see cref="IServiceLocator"/>.
  /// </summary>
  public class SpringServiceLocatorAdapter : ServiceLocatorImplBase
  {
    private readonly ISpringContainer m_SpringContainer;

    public SpringServiceLocatorAdapter(ISpringContainer springContainer)
    {
      m_SpringContainer = springContainer;
    }

    protected override object DoGetInstance(Type serviceType, string key)
    {
      // The key is ignored, so lookup goes by serviceType alone.
      return m_SpringContainer.Resolve(serviceType);
    }

    protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
    {
      var dictionary = m_SpringContainer.Context.GetObjectsOfType(serviceType);
      // OfType<object> turns the non-generic Values collection into IEnumerable<object> and drops
      // any null entries.
      return dictionary.Values.OfType<object>();
    }
  }
}
