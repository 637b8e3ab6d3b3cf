using System;
using Jaltavio.Composite.SpringExtensions.Properties;
using Microsoft.Practices.Composite.Logging;

namespace Jaltavio.Composite.SpringExtensions
{
  /// <summary>
  /// Creates a Spring Container with minimal specifications.
  /// This allows xml objects and a service locator to be used, but requires that the 
  /// additional registers be setup in code and the modules list called.
  /// </summary>
  public abstract class SimpleSpringBootstrapper
  {
    private readonly ILoggerFacade m_LoggerFacade;
	private bool m_UseDefaultConfiguration;

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleSpringBootstrapper"/> class.
    /// </summary>
    public SimpleSpringBootstrapper()
    {
      // Logging goes to System.Diagnostics trace output unless a subclass overrides LoggerFacade.
      m_LoggerFacade = new TraceLogger();
      m_UseDefaultConfiguration = true;
    }

    public ISpringContainer Container { get; private set; }

    /// <summary>
    /// Gets or sets the default <see cref="ILoggerFacade"/> to be used.
    /// </summary>
    /// <value>A <see cref="ILoggerFacade"/> instance.</value>
    protected virtual ILoggerFacade LoggerFacade
    {
      get { return m_LoggerFacade; }
    }

        /// <summary>
        /// Run the bootstrapper process using the default configuration.
        /// </summary>
        public void Run()
        {
            Run(true);
        }

        /// <summary>
        /// Run the bootstrapper process.
        /// </summary>
        /// <param name="useDefaultConfiguration">Whether the default configuration is requested; the container itself is set up through
        /// <see cref="LoadModules"/> and <see cref="ConfigureContainer"/>.</param>
        public void Run(bool useDefaultConfiguration)
        {
            // The flag is recorded but nothing in this class reads it again.
            m_UseDefaultConfiguration = useDefaultConfiguration;

            ILoggerFacade loggerFacade = LoggerFacade;
            // Checked first because an override may return null, and every later step logs through
            // it.
            if (loggerFacade == null)
            {
                throw new InvalidOperationException(Resources.NullLoggerFacadeException);
            }

            loggerFacade.Log("Loading modules from XML", Category.Debug, Priority.Low);
            // Modules must load before the container exists: the default SpringContainer picks up
            // whatever context ContextRegistry holds at creation, so contexts registered later are
            // not wrapped.
            LoadModules();

            loggerFacade.Log("Creating Spring container", Category.Debug, Priority.Low);
            Container = CreateContainer();
            // Guards against an overridden CreateContainer returning null, so ConfigureContainer
            // can rely on Container being set.
            if (Container == null)
            {
              throw new InvalidOperationException(Resources.NullApplicationContextException);
            }

            loggerFacade.Log("Configuring container", Category.Debug, Priority.Low);
            // Runs last so subclasses can use the fully created Container.
            ConfigureContainer();

            loggerFacade.Log("Bootstrapper sequence completed", Category.Debug, Priority.Low);
        }

    /// <summary>
    /// Creates the <see cref="ISpringContainer"/> that will be used as the application/dependency injection container.
    /// </summary>
    /// <returns>An <see cref="ISpringContainer"/> instance.</returns>
    protected virtual ISpringContainer CreateContainer()
    {
      return new SpringContainer();
    }

        /// <summary>
        /// Loads the modules to be used by the Spring container
        /// </summary>
        protected abstract void LoadModules();

        /// <summary>
    /// Configures the container. Subclasses implement it to customize the application 
    /// context.
    /// </summary>
    protected abstract void ConfigureContainer();
  }
}
