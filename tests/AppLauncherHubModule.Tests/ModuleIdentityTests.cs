/*
 * Checks the module identity reported by the ISetupPluginModuleService resolved from
 * NinjectConfig's kernel after StandInHub sets it up. Info and manifest must agree on id and
 * version, the manifest must name the entry point, four settings with their defaults in order, and
 * every DLL in the plug-in build folder. The broadcast an AppLauncherResponse builds must target
 * this module.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AppLauncherHubModule.Constants;
using AppLauncherHubModule.Interfaces;
using AppLauncherHubModule.Models;
using AppLauncherHubModule.Static;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using Ninject;
using Xunit;

namespace AppLauncherHubModule.Tests
{
	public class ModuleIdentityTests
	{
		[Fact]
		public void InfoAndManifestNameTheModuleAndItsFourSettings()
		{
			new StandInHub();
			var setup = NinjectConfig.GetKernel().Get<ISetupPluginModuleService>();

			var info = setup.GetInfo();
			var manifest = setup.GetManifest();

			Assert.Equal(new Guid(ModuleConstants.ModuleId), info.Id);
			Assert.Equal(info.Id, manifest.ModuleId);
			Assert.Equal(ModuleConstants.ModuleEntryPoint, manifest.EntryPoint);
			Assert.Equal(info.Version, manifest.ModuleVersion);
			// Assert.Equal on sequences compares element by element, so the settings' order
			// matters as well as their names.
			Assert.Equal(new[] { "AppName", "HubIconTitle", "AppWindowCaption", "AppLoadDelayMilliseconds" }, manifest.Settings.Select(s => s.KeyName));
			Assert.Equal(new[] { "WhiteBoard", "welvoDex", "welvoDex MainWindow", "7500" }, manifest.Settings.Select(s => s.DefaultValue));
		}

		[Fact]
		public void ManifestListsEveryFileTheBuildPutsBesideThePlugin()
		{
			new StandInHub();
			var manifest = NinjectConfig.GetKernel().Get<ISetupPluginModuleService>().GetManifest();
			// PluginOutput is an assembly metadata entry on the test assembly naming the plug-in
			// build folder; Single throws if it is absent or repeated.
			var pluginOutput = typeof(ModuleIdentityTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "PluginOutput").Value;

			// The hub program brings its own SDK; every other file must be listed, or it is not copied with the module.
			var shipped = Directory.GetFiles(pluginOutput, "*.dll").Select(Path.GetFileName).Where(f => f != "Intel.Unite.Common.dll");
			// Sorting both sides ignores order, but a file listed twice still fails the
			// comparison.
			Assert.Equal(shipped.OrderBy(f => f), manifest.Files.Windows.Select(f => f.TargetPath).OrderBy(f => f));
		}

		[Fact]
		public void ConstructorBroadcastIsAnAppLauncherResponseOfThisModule()
		{
			new StandInHub();
			var message = new AppLauncherResponse(NinjectConfig.GetKernel().Get<ICommandSerializer>()).ToMessage();

			Assert.Equal(1, message.DataType);
			Assert.Equal(MessageConstants.TargetBroadcastId, message.TargetId);
			Assert.Equal(new Guid(ModuleConstants.ModuleId), message.TargetModuleId);
			// The AppLauncherResponse serialises with its MessageProperty unset.
			Assert.Equal("{\"MessageProperty\":null}", Encoding.UTF8.GetString(message.Data));
		}
	}
}
