using System;
using Spring.Context;
using Spring.Context.Support;

namespace Jaltavio.Composite.SpringExtensions
{
    /// <summary>
    /// Adapter for the Spring ApplicationContext. See also <see cref="ISpringContainer"/>.
    /// </summary>
    public class SpringContainer : ISpringContainer
    {
        private readonly IApplicationContext context;

        /// <summary>
        /// An instance of the Spring ApplicationContext to be wrapped.
        /// </summary>
        public IApplicationContext Context
        {
            get
            {
                return context;
            }
        }

        /// <summary>
        /// Default constructor that tries to obtain a valid
        /// Spring context via the <see cref="ContextRegistry"/>.
        /// </summary>
        public SpringContainer()
        {
            context = ContextRegistry.GetContext();
        }

        /// <summary>
        /// Resolve a <paramref name="type"/> to an instance registered with the container. Note
        /// that this method throws an exception if an instance isn't found. See
        /// <see cref="ISpringContainer"/>.
        /// </summary>
        public object Resolve(Type type)
        {
            var objects = context.GetObjectsOfType(type);

            // Zero matches and several matches are both treated as errors, so an ambiguous
            // registration fails here rather than returning an arbitrary instance.
            if (objects.Count != 1)
            {
                throw new ArgumentException("More or less then one object was found of type " + type.Name);
            }

            // With exactly one entry, the first MoveNext always succeeds and Value holds that
            // object.
            var enumerator = objects.GetEnumerator();
            enumerator.MoveNext();

            return enumerator.Value;
        }

        /// <summary>
        /// Like <see cref="Resolve(Type)"/>, but returns <c>null</c> instead of throwing an
        /// exception if a suitable instance isn't found.
        /// </summary>
        public object TryResolve(Type type)
        {
            var objects = context.GetObjectsOfType(type);

            // Unlike Resolve, several matches are tolerated here and the first one enumerated is
            // returned, so which one comes back depends on the dictionary order.
            if (objects.Count < 1)
            {
                return null;
            }

            var enumerator = objects.GetEnumerator();

            if (enumerator.MoveNext())
            {
                return enumerator.Value;
            }

            return null;
        }

        /// <summary>
        /// A strongly typed wrapper around <see cref="Resolve(Type)"/>.
        /// </summary>
        public T Resolve<T>()
        {
            var type = typeof (T);
            var objects = context.GetObjectsOfType(type);

            if (objects.Count != 1)
            {
                throw new ArgumentException("More or less then one object was found of type " + type.Name);
            }

            var enumerator = objects.GetEnumerator();
            enumerator.MoveNext();

            // The cast cannot fail in practice because GetObjectsOfType only returns objects
            // assignable to T.
            return (T) enumerator.Value;
        }

        /// <summary>
        /// A strongly typed wrapper around <see cref="TryResolve(Type)"/>.
        /// </summary>
        public T TryResolve<T>()
        {
            var type = typeof (T);
            var objects = context.GetObjectsOfType(type);

            if (objects.Count < 1)
            {
                // For value types this gives the type's default, e.g. 0, which cannot be told
                // apart from a real registered value.
                return default(T);
            }

            var enumerator = objects.GetEnumerator();

            if (enumerator.MoveNext())
            {
                return (T)enumerator.Value;
            }

            return default(T);
        }
    }
}
