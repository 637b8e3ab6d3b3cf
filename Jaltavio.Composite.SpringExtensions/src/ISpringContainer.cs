using System;
using Spring.Context;

namespace Jaltavio.Composite.SpringExtensions
{
  /// <summary>
  /// Simple wrapper for the Spring ApplicationContext which serves
  /// as an IoC container. See also <see cref="SpringServiceLocatorAdapter"/>.
  /// </summary>
  public interface ISpringContainer
  {
    /// <summary>
    /// An instance of the Spring ApplicationContext to be wrapped.
    /// </summary>
    IApplicationContext Context { get; }

    /// <summary>
    /// Resolve a <paramref name="type"/> to an instance registered with the container. Note
    /// that this method throws an exception if an instance isn't found.
    /// </summary>
    object Resolve(Type type);

    /// <summary>
    /// Like <see cref="Resolve(Type)"/>, but returns <c>null</c> instead of throwing an
    /// exception if a suitable instance isn't found.
    /// </summary>
    object TryResolve(Type type);

    /// <summary>
    /// A strongly typed wrapper around <see cref="Resolve(Type)"/>.
    /// </summary>
    T Resolve<T>();

    /// <summary>
    /// A strongly typed wrapper around <see cref="TryResolve(Type)"/>.
    /// </summary>
    T TryResolve<T>();
  }
}
