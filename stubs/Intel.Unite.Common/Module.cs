// Stands in for the hub SDK (Intel.Unite.Common): only the members the plug-in calls.
using System;
using System.Windows;
using System.Windows.Threading;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Context;
using Intel.Unite.Common.Context.Hub;
using Intel.Unite.Common.Core;
using Intel.Unite.Common.Display;
using Intel.Unite.Common.Manifest;
using Intel.Unite.Common.Module.Common;

namespace Intel.Unite.Common.Module.Common
{
	[Flags]
	public enum ModuleSupportedPlatform
	{
	}

	public class ModuleInfo
	{
		public string Description { get; set; }
		public string Copyright { get; set; }
		public Guid Id { get; set; }
		public string Name { get; set; }
		public ModuleSupportedPlatform SupportedPlatforms { get; set; }
		public Version Version { get; set; }
	}

	/// <summary>
	/// Hands a module's WPF control to the hub; kept as object, so that this class loads where WPF
	/// does not run.
	/// </summary>
	public class MarshalNativeHandleContract
	{
		public MarshalNativeHandleContract(object uiElement)
		{
			UiElement = uiElement;
		}

		public object UiElement { get; }
	}
}

namespace Intel.Unite.Common.Module.Feature.Hub
{
	public enum FeatureModuleType
	{
		Service
	}

	public abstract class HubFeatureModuleBase
	{
		protected HubFeatureModuleBase()
		{
		}

		protected HubFeatureModuleBase(IModuleRuntimeContext runtimeContext)
		{
			RuntimeContext = (IHubModuleRuntimeContext)runtimeContext;
		}

		public IHubModuleRuntimeContext RuntimeContext { get; }
		public UniteImage ModuleImage { get; protected set; }
		public FeatureModuleType FeatureModuleType { get; protected set; }
		public abstract ModuleInfo ModuleInfo { get; }
		public abstract ModuleManifest ModuleManifest { get; }
		public abstract string HtmlUrlOrContent { get; }
		public abstract Dispatcher CurrentUiDispatcher { get; set; }

		public abstract void Load();
		public abstract void Unload();
		public abstract bool OkToSleepDisplay();
		public abstract void IncomingMessage(Message message);
		public abstract void SessionKeyChanged(KeyValuePair sessionKey);
		public abstract void UserConnected(UserInfo userInfo);
		public abstract void UserInfoChanged(UserInfo userInfo);
		public abstract void UserDisconnected(UserInfo userInfo);
		public abstract void HubConnected(HubInfo hubInfo);
		public abstract void HubInfoChanged(HubInfo hubInfo);
		public abstract void HubDisconnected(HubInfo hubInfo);

		protected MarshalNativeHandleContract CreateContract(FrameworkElement userControl)
		{
			return new MarshalNativeHandleContract(userControl);
		}
	}
}
