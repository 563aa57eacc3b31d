using System;
using System.Collections.Generic;
using System.IO;
using AppLauncherHubModule.Constants;
using AppLauncherHubModule.Static;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Context.Hub;
using Intel.Unite.Common.Display;
using Intel.Unite.Common.Display.Configuration;
using Intel.Unite.Common.Logging;
using Xunit;

// The module keeps one process-wide Ninject kernel, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppLauncherHubModule.Tests
{
	/// <summary>
	/// The stand-in hub with one display and the given module properties, joined to the plug-in's services as the
	/// module joins them (NinjectConfig.Initialize, then RegisterDependencies).
	/// </summary>
	internal class StandInHub
	{
		public StringWriter Log { get; } = new StringWriter();
		public MessageSender Sender { get; }
		public HubDisplayManager Displays { get; }
		public HubModuleRuntimeContext Context { get; }

		public StandInHub(params string[] properties)
		{
			var values = new Dictionary<string, string>();
			for (int i = 0; i < properties.Length; i += 2)
			{
				values[properties[i]] = properties[i + 1];
			}
			var output = TextWriter.Synchronized(Log);
			Sender = new MessageSender(output);
			Displays = new HubDisplayManager(new[] { new PhysicalDisplay { Id = Guid.NewGuid() } }, output);
			Context = new HubModuleRuntimeContext(new ModuleLoggingManager(output),
				new ModuleConfigurationManager(new Guid(ModuleConstants.ModuleId), values), Sender, Displays);

			NinjectConfig.SetKernel(null);
			NinjectConfig.Initialize();
			NinjectConfig.RegisterDependencies(Context);
		}
	}
}
