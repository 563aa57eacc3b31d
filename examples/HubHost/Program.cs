/*
 * Runs the plug-in's hub module from a console. Main builds a runtime context that logs and prints
 * messages to the console, serves the KEY=VALUE arguments as module properties and offers one
 * display. It then loads AppLauncherHandlerModule with the main thread's dispatcher and starts a
 * background thread that turns each typed line into a Message for IncomingMessage. The main thread
 * runs the WPF dispatcher loop until that thread unloads the module and shuts the dispatcher down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using AppLauncherHubModule;
using AppLauncherHubModule.Constants;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Context.Hub;
using Intel.Unite.Common.Display;
using Intel.Unite.Common.Display.Configuration;
using Intel.Unite.Common.Logging;
using Newtonsoft.Json;

namespace HubHost
{
	/// <summary>
	/// Does the hub's part for the plug-in, through the stand-in hub: one display, the module properties given as
	/// KEY=VALUE arguments, and the client page's requests typed as lines: status, launch TEXT, stop TEXT.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// WPF dispatchers and controls need a single-threaded apartment, so Main must keep this
		/// attribute.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			var moduleId = new Guid(ModuleConstants.ModuleId);
			// Each argument is split at its first '=' only: "AppPath=C:\a=b" gives the key AppPath
			// and the value "C:\a=b", and "X" gives X with an empty value. A key given twice makes
			// ToDictionary throw.
			var properties = args.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : string.Empty);
			var context = new HubModuleRuntimeContext(
				new ModuleLoggingManager(Console.Out),
				new ModuleConfigurationManager(moduleId, properties),
				new MessageSender(Console.Out),
				new HubDisplayManager(new[] { new PhysicalDisplay { Id = Guid.NewGuid() } }, Console.Out));

			// The dispatcher is taken before Dispatcher.Run, so the module's UI work is queued to
			// this main thread.
			var module = new AppLauncherHandlerModule(context) { CurrentUiDispatcher = Dispatcher.CurrentDispatcher };
			module.Load();

			var commands = new Dictionary<string, int> { { "status", (int)Commands.UiDataRequest }, { "launch", (int)Commands.WelvoDexLaunchRequest }, { "stop", (int)Commands.StopWelvoDexRequest } };
			new Thread(() =>
			{
				Console.WriteLine("Type: status | launch TEXT | stop TEXT (an empty line quits)");
				string line;
				// ReadLine returns null at the end of input, which quits just as an empty line
				// does.
				while (!string.IsNullOrEmpty(line = Console.ReadLine()))
				{
					var words = line.Split(new[] { ' ' }, 2);
					// Only the text before the first space picks the command, and it must match
					// exactly, with the same case.
					if (!commands.TryGetValue(words[0], out int dataType))
					{
						Console.WriteLine("unknown command: " + words[0]);
						continue;
					}
					// The rest of the line becomes the payload: "launch my app" sends
					// {"MessageProperty":"my app"}.
					var json = JsonConvert.SerializeObject(new { MessageProperty = words.Length > 1 ? words[1] : string.Empty });
					module.IncomingMessage(new Message { DataType = dataType, Data = Encoding.UTF8.GetBytes(json), Priority = MessagePriority.High });
				}
				module.Unload();
				// InvokeShutdown makes Dispatcher.Run return on the main thread, which ends Main.
				module.CurrentUiDispatcher.InvokeShutdown();
			}) { IsBackground = true }.Start();

			Dispatcher.Run();
		}
	}
}
