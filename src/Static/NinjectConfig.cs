/*
 * Holds one process-wide Ninject kernel in a static field and fills it in two stages. Initialize
 * binds the setup service and the JSON command serializer. RegisterDependencies binds the four
 * service wrappers to objects taken from the hub runtime context. Either method creates the kernel
 * if none exists, but Initialize adds its bindings only when it creates the kernel itself.
 * SetKernel replaces whatever kernel is held.
 */
using AppLauncherHubModule.Interfaces;
using AppLauncherHubModule.Services;
using Intel.Unite.Common.Command.Serialize;
using Intel.Unite.Common.Context.Hub;
using Ninject;

namespace AppLauncherHubModule.Static
{
	public static class NinjectConfig
	{
		private static IKernel _kernel = null;

		public static void SetKernel(IKernel kernel)
		{
			_kernel = kernel;
		}

		public static IKernel GetKernel()
		{
			return _kernel;
		}

		public static IKernel Initialize()
		{
			// If RegisterDependencies or SetKernel ran first, the kernel already exists and this
			// block is skipped. ISetupPluginModuleService and ICommandSerializer then stay
			// unbound, so Initialize must run first.
			if (_kernel == null)
			{
				_kernel = new StandardKernel();
				_kernel.Bind<ISetupPluginModuleService>().To<SetupPluginModuleService>().InSingletonScope();
				_kernel.Bind<ICommandSerializer>().To<JsonCommandSerializer>().InSingletonScope();
			}
			return _kernel;
		}

		public static IKernel RegisterDependencies(IHubModuleRuntimeContext moduleRuntimeContext)
		{
			if (_kernel == null)
			{
				_kernel = new StandardKernel();
			}

			// WithConstructorArgument supplies the runtime-context object for the constructor
			// parameter of that type, and singleton scope builds each service once, on first
			// resolve. A second call to this method adds duplicate bindings, after which Ninject
			// cannot resolve a single instance of these interfaces.
			_kernel.Bind<ILoggingService>().To<LoggingService>().InSingletonScope().WithConstructorArgument(typeof(Intel.Unite.Common.Logging.IModuleLoggingManager), moduleRuntimeContext.LogManager);
			_kernel.Bind<IMessagingService>().To<MessagingService>().InSingletonScope().WithConstructorArgument(typeof(Intel.Unite.Common.Command.IMessageSender), moduleRuntimeContext.MessageSender);
			_kernel.Bind<IConfigurationService>().To<ConfigurationService>().InSingletonScope().WithConstructorArgument(typeof(Intel.Unite.Common.Configuration.IConfigurationManager), moduleRuntimeContext.ConfigurationManager);
			_kernel.Bind<IHubDisplayService>().To<HubDisplayService>().InSingletonScope().WithConstructorArgument(typeof(Intel.Unite.Common.Display.Hub.IHubDisplayManager), moduleRuntimeContext.DisplayManager);

			return _kernel;
		}

	}
}
