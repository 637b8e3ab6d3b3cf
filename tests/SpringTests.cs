/*
 * Exercises the Spring-based composition types through small fixture classes. ObjectsFile writes a
 * temporary Spring objects file declaring one object per given type. ModuleLoader.LoadConfigs
 * loads that file, and a SpringContainer built afterwards with no arguments resolves from it, so
 * loading must come first. IShape has two implementations to make lookups ambiguous, while Clock
 * is unique. ShapesModule records the context it receives, and OrderRequest and OrderResponse are
 * there to be found by assembly scanning.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using Jaltavio.Composite.SpringExtensions;
using Jaltavio.Composite.SpringExtensions.Modules;
using Jaltavio.Norvabex.Infrastructure;
using Jaltavio.Norvabex.Infrastructure.ServiceContracts.Requests;
using Jaltavio.Norvabex.Infrastructure.ServiceContracts.Responses;
using Microsoft.Practices.Composite.Logging;
using Spring.Context;
using Spring.Context.Support;
using Xunit;

namespace Jaltavio.Tests
{
    public interface IShape { }

    public class Circle : IShape { }

    public class Square : IShape { }

    public class Clock { }

    public class OrderRequest : Request { }

    public class OrderResponse : Response { }

    public class ShapesModule : IModuleConfiguration
    {
        /// <summary>
        /// Static so the test can read the context after ModuleLoader has created the module
        /// itself.
        /// </summary>
        public static IApplicationContext Parent;

        public void CreateContext(IApplicationContext parentContext)
        {
            Parent = parentContext;
        }
    }

    public class SpringTests
    {
        private static string ObjectsFile(params Type[] types)
        {
            var path = Path.GetTempFileName();
            // Ids come from the index: Circle and Clock give "o0" and "o1". Each type attribute is
            // "FullName, simple assembly name", e.g. "Jaltavio.Tests.Circle, Jaltavio.Tests".
            File.WriteAllText(path, "<objects>" + string.Concat(types.Select((t, i) =>
                string.Format("<object id=\"o{0}\" type=\"{1}, {2}\"/>", i, t.FullName, t.Assembly.GetName().Name))) + "</objects>");
            return path;
        }

        private class Bootstrapper : SimpleSpringBootstrapper
        {
            public string File;
            public bool Configured;

            protected override void LoadModules()
            {
                new ModuleLoader().LoadConfigs(new[] { File });
            }

            protected override void ConfigureContainer()
            {
                // Records whether the container already existed when configuration ran.
                Configured = Container != null;
            }
        }

        private class SilentBootstrapper : Bootstrapper
        {
            protected override ILoggerFacade LoggerFacade
            {
                // A null logger makes Run throw the InvalidOperationException checked below.
                get { return null; }
            }
        }

        [Fact]
        public void BootstrapperLoadsModulesCreatesAndConfiguresTheContainer()
        {
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            // Captures Run's Trace output. The listener is removed in finally so later writes
            // don't reach this writer.
            Trace.Listeners.Add(listener);
            var bootstrapper = new Bootstrapper { File = ObjectsFile(typeof(Circle), typeof(Clock)) };
            try
            {
                bootstrapper.Run();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.True(bootstrapper.Configured);
            Assert.IsType<Circle>(bootstrapper.Container.Resolve<IShape>());
            Assert.IsType<Clock>(bootstrapper.Container.Resolve(typeof(Clock)));
            // Each traced line has a prefix before ": ". Everything through ": " is cut off so
            // only the messages are compared, in the order Run wrote them.
            var lines = trace.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "Loading modules from XML", "Creating Spring container", "Configuring container", "Bootstrapper sequence completed" },
                lines.Select(l => l.Substring(l.IndexOf(": ") + 2)));
        }

        [Fact]
        public void NullLoggerThrowsWithItsResourceMessage()
        {
            var error = Assert.Throws<InvalidOperationException>(() => new SilentBootstrapper().Run());
            Assert.Equal("The ILoggerFacade is required and cannot be null.", error.Message);
        }

        [Fact]
        public void ContainerResolvesExactlyOneMatch()
        {
            // Circle and Square both implement IShape; Clock is the only Clock.
            new ModuleLoader().LoadConfigs(new[] { ObjectsFile(typeof(Circle), typeof(Square), typeof(Clock)) });
            var container = new SpringContainer();

            Assert.IsType<Clock>(container.Resolve<Clock>());
            // Resolve throws ArgumentException both for two matches (IShape) and for none
            // (ShapesModule is never declared).
            Assert.Throws<ArgumentException>(() => container.Resolve(typeof(IShape)));
            Assert.Throws<ArgumentException>(() => container.Resolve<IShape>());
            Assert.Throws<ArgumentException>(() => container.Resolve(typeof(ShapesModule)));
            Assert.Throws<ArgumentException>(() => container.Resolve<ShapesModule>());
            // TryResolve returns null where Resolve would throw for no match.
            Assert.Null(container.TryResolve(typeof(ShapesModule)));
            Assert.Null(container.TryResolve<ShapesModule>());
            // For a value type with no match it gives default(int), which is 0.
            Assert.Equal(0, container.TryResolve<int>());
            // With two matches TryResolve doesn't fail; it returns Circle, the object declared
            // first.
            Assert.IsType<Circle>(container.TryResolve<IShape>());
        }

        [Fact]
        public void ServiceLocatorServesInstancesFromTheContainer()
        {
            new ModuleLoader().LoadConfigs(new[] { ObjectsFile(typeof(Circle), typeof(Square), typeof(Clock)) });
            var adapter = new SpringServiceLocatorAdapter(new SpringContainer());
            ServiceLocator.SetLocatorProvider(() => adapter);

            Assert.IsType<Clock>(ServiceLocator.Current.GetInstance<Clock>());
            // All matches come back in the order they were declared.
            Assert.Equal(new[] { typeof(Circle), typeof(Square) }, ServiceLocator.Current.GetAllInstances<IShape>().Select(s => s.GetType()));
            // No match gives an empty sequence, not an exception.
            Assert.Empty(ServiceLocator.Current.GetAllInstances<ShapesModule>());
        }

        [Fact]
        public void CreateModuleCallsCreateContextOnModulesOnly()
        {
            var loader = new ModuleLoader();
            var parent = new GenericApplicationContext();

            // The type implements IModuleConfiguration, so CreateContext gets the parent context.
            loader.CreateModule(parent, typeof(ShapesModule).AssemblyQualifiedName);
            Assert.Same(parent, ShapesModule.Parent);

            // A non-module type and an empty string are both accepted without an exception; only
            // an unknown type name throws.
            loader.CreateModule(parent, typeof(Clock).AssemblyQualifiedName);
            loader.CreateModule(parent, "");
            Assert.ThrowsAny<TypeLoadException>(() => loader.CreateModule(parent, "Jaltavio.Tests.NoSuchModule, Jaltavio.Tests"));
        }

        [Fact]
        public void LoadAssembliesRegistersTheirRequestAndResponseTypes()
        {
            // Loaded twice to check below that scanning the same assembly again adds no
            // duplicates.
            new ModuleLoader().LoadAssemblies(AppDomain.CurrentDomain.BaseDirectory, "Jaltavio.Tests.dll");
            new ModuleLoader().LoadAssemblies(AppDomain.CurrentDomain.BaseDirectory, "Jaltavio.Tests.dll");

            var known = KnownTypeProvider.GetKnownTypes(null).ToList();
            Assert.Contains(typeof(OrderRequest), known);
            Assert.Contains(typeof(OrderResponse), known);
            // Only subclasses are registered, not the Request base type.
            Assert.DoesNotContain(typeof(Request), known);
            Assert.Equal(known.Count, known.Distinct().Count());
        }
    }
}
