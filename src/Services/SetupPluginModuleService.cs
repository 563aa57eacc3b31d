/*
 * Builds this module's identity for the hub. GetInfo and GetManifest fill ModuleInfo and
 * ModuleManifest from ModuleConstants, and both take their version from GetVersion. GetVersion
 * looks for the highest "Intel.BCP.Utils.*" package folder three levels above the assembly's
 * folder, loads IntelUtils.dll from it by reflection and asks it for a version. It replaces the
 * revision with CI_PIPELINE_IID when that variable parses as an integer. If no package folder or
 * DLL exists, the version comes from the executing assembly's file version. The lookup is repeated
 * on every call, with nothing cached.
 */
using AppLauncherHubModule.Constants;
using AppLauncherHubModule.Interfaces;
using Intel.Unite.Common.Manifest;
using Intel.Unite.Common.Module.Common;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AppLauncherHubModule.Services
{
	public class SetupPluginModuleService : ISetupPluginModuleService
	{
		public ModuleInfo GetInfo()
		{
			ModuleInfo info = new ModuleInfo()
			{
				Description = ModuleConstants.Description,
				Copyright = ModuleConstants.Copyright,
				Id = Guid.Parse(ModuleConstants.ModuleId),
				Name = ModuleConstants.Name,
				SupportedPlatforms = (ModuleSupportedPlatform)15,
				Version = GetVersion()
			};
			return info;
		}

		public ModuleManifest GetManifest()
		{
			ModuleManifest manifest = new ModuleManifest()
			{
				EntryPoint = ModuleConstants.ModuleEntryPoint,
				Owner = (UniteModuleOwner)1,
				Description = new MultiLanguageString(ModuleConstants.Name),
				Files = new ManifestOsSet(),
			};
			// Only the Windows file list is set; the other operating-system entries of the
			// ManifestOsSet keep their defaults.
			manifest.Files.Windows = ModuleConstants.ModuleFiles;
			manifest.Installers = new Collection<ManifestInstaller>();
			// Version.Parse throws if ManifestMinimumUniteVersion is not a valid version string,
			// so GetManifest fails rather than returning a manifest without a minimum.
			manifest.MinimumUniteVersion = Version.Parse(ModuleConstants.ManifestMinimumUniteVersion);
			manifest.ModuleId = Guid.Parse(ModuleConstants.ModuleId);
			manifest.ModuleVersion = GetVersion();
			manifest.Name = new MultiLanguageString(ModuleConstants.Name);
			// Each KeyName is the key that the hub stores the setting under. DefaultValue is
			// always a string, which is why the Int32 delay default goes through ToString.
			manifest.Settings = new Collection<ConfigurationSetting>
					{
					   new ConfigurationSetting()
					   {
						  // AppName, HubIconTitle and AppLoadDelayMilliseconds reject empty
						  // values, while AppWindowCaption accepts one. None of the four sets a
						  // Regex or select options.
						  KeyName = "AppName",
						  Type = ConfigurationSettingType.String,
						  DefaultValue = ModuleConstants.AppName,
						  Name = new MultiLanguageString("Application Name"),
						  Description =	new MultiLanguageString ("This is the name of the configured application."),
						  UnitType = new MultiLanguageString(),
						  AllowEmpty = false,
						  Regex = string.Empty,
						  SelectOptions = new Collection<TypeValue>(),
					   },
						new ConfigurationSetting()
						{
							KeyName = "HubIconTitle",
							Type = ConfigurationSettingType.String,
							DefaultValue = ModuleConstants.HubIconTitle,
							Name = new MultiLanguageString ("Hub Icon Title"),
							Description = new MultiLanguageString("Displays above the icon on the Intel Unite® Hub that launches the plugin."),
							UnitType = new MultiLanguageString(),
							AllowEmpty = false,
							Regex = string.Empty,
							SelectOptions = new Collection<TypeValue>(),
						},
						new ConfigurationSetting
						{
							KeyName = "AppWindowCaption",
							Type = ConfigurationSettingType.String,
							DefaultValue = ModuleConstants.HostedApplicationWindowCaption,
							Name = new MultiLanguageString("Application's Window Caption"),
							Description = new MultiLanguageString(string.Join(Environment.NewLine, new string[]
							{
								"This is the window caption of the application to be embedded in this plugin.",
								"It is what displays on the title bar of the window.  You can find out this value",
								"by using the utility WindowPeek that is included in this plugin.  To launch the",
								"utility, click on Start, then Run, and type 'cmd' and hit Enter.  Now launch the",
								"WindowPeek utility by entering this path to the utility:",
								Environment.NewLine,
								"\"C:\\ProgramData\\Intel\\Intel Unite\\Hub\\current\\FeatureModules\\9c860efc-0dde-43d3-9dd7-1d7e4772ec0a\\WindowPeek.exe\"",
								"Then press Enter.  This Utility will tell you the Window Caption and Window Class",
								"of whatever program you have as the top window at the time.  Just copy the Window Caption",
								"using the copy button in the utility and paste it here."
							})),
							UnitType = new MultiLanguageString(),
							AllowEmpty = true,
							Regex = string.Empty,
							SelectOptions = new Collection<TypeValue>(),
						},
						new ConfigurationSetting
						{
							KeyName = "AppLoadDelayMilliseconds",
							Type = ConfigurationSettingType.Int32,
							DefaultValue = ModuleConstants.ApplicationLoadingDelayMilliseconds.ToString(),
							Name = new MultiLanguageString("Application Loading Delay (milliseconds)"),
							Description = new MultiLanguageString("This is the wait time provided to the application so that it can start before the hub overlays its window onto the presentation area."),
							UnitType = new MultiLanguageString(),
							AllowEmpty = false,
							Regex = string.Empty,
							SelectOptions = new Collection<TypeValue>(),
						},
				};
			return manifest;
		}

		private static Version GetFileVersion()
		{
			return new Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
		}

		private static Version GetVersion()
		{
			try
			{
				// The highest version comes first; for example "Intel.BCP.Utils.10.0" ranks before
				// "Intel.BCP.Utils.2.1". A name that is no version ranks last.
				var dir = Directory.GetDirectories($"{Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath)}\\..\\..\\..\\packages", "Intel.BCP.Utils.*", SearchOption.TopDirectoryOnly).OrderByDescending(d => Version.TryParse(Path.GetFileName(d).Substring("Intel.BCP.Utils.".Length), out Version v) ? v : new Version()).FirstOrDefault();
				// FirstOrDefault returns null when no folder matches, and that case falls back to
				// the file version.
				if (string.IsNullOrEmpty(dir))
				{
					return GetFileVersion();
				}

				// All subfolders are searched, and the first IntelUtils.dll in enumeration order
				// is used.
				var file = Directory.GetFiles(dir, "IntelUtils.dll", SearchOption.AllDirectories).FirstOrDefault();
				if (!string.IsNullOrEmpty(file))
				{
					// If the type is missing, GetType returns null and Activator.CreateInstance
					// throws ArgumentNullException. That exception is rethrown below because it is
					// not a DirectoryNotFoundException.
					var type = Assembly.LoadFile(file).GetType("Intel.BCP.Utils.Services.SystemIoService");
					var instance = Activator.CreateInstance(type);
					var method = type.GetMethod("GetMyVersion");
					// This requires a public parameterless constructor and a public GetMyVersion
					// that returns a Version. Otherwise GetMethod returns null and the call fails,
					// or the cast throws InvalidCastException.
					var version = (Version)method.Invoke(instance, null);

					var pipelineIidString = Environment.GetEnvironmentVariable("CI_PIPELINE_IID");
					// A missing or bad variable gives -1, and the revision is then left as it is.
					var pipelineIid = int.TryParse(pipelineIidString, out int parsedIid) ? parsedIid : -1;

					if (pipelineIid != -1)
					{
						version = new Version(version.Major, version.Minor, version.Build, pipelineIid);
					}

					return version;
				}
			}
			catch (Exception e)
			{
				// Only a missing directory, such as an absent packages folder, falls back to the
				// file version; every other exception propagates to the caller.
				if (e is DirectoryNotFoundException)
				{
					return GetFileVersion();
				}
				throw e;
			}

			// Reached when a package folder exists but contains no IntelUtils.dll.
			return GetFileVersion();
		}
	}
}
