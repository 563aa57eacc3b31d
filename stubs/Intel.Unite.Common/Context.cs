// Stands in for the hub SDK (Intel.Unite.Common) and, in HubModuleRuntimeContext, for the hub
// program that hands a module its runtime context: only the members the plug-in calls.
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Logging;

namespace Intel.Unite.Common.Context
{
	public interface IModuleRuntimeContext
	{
		IModuleLoggingManager LogManager { get; }
		IConfigurationManager ConfigurationManager { get; }
		IMessageSender MessageSender { get; }
	}
}

namespace Intel.Unite.Common.Context.Hub
{
	public interface IHubModuleRuntimeContext : IModuleRuntimeContext
	{
		IHubDisplayManager DisplayManager { get; }
	}

	/// <summary>
	/// The stand-in hub's runtime context, made of the parts it is given.
	/// </summary>
	public class HubModuleRuntimeContext : IHubModuleRuntimeContext
	{
		public HubModuleRuntimeContext(IModuleLoggingManager logManager, IConfigurationManager configurationManager, IMessageSender messageSender, IHubDisplayManager displayManager)
		{
			LogManager = logManager;
			ConfigurationManager = configurationManager;
			MessageSender = messageSender;
			DisplayManager = displayManager;
		}

		public IModuleLoggingManager LogManager { get; }
		public IConfigurationManager ConfigurationManager { get; }
		public IMessageSender MessageSender { get; }
		public IHubDisplayManager DisplayManager { get; }
	}
}
