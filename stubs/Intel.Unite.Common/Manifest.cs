// Stands in for the hub SDK (Intel.Unite.Common): only the members the plug-in calls.
using System;
using System.Collections.ObjectModel;

namespace Intel.Unite.Common.Manifest
{
	public class MultiLanguageString
	{
		public MultiLanguageString()
		{
		}

		public MultiLanguageString(string text)
		{
			Text = text;
		}

		public string Text { get; }
	}

	public enum UniteModuleOwner
	{
	}

	public enum ConfigurationSettingType
	{
		String,
		Int32
	}

	public class TypeValue
	{
	}

	public class ManifestFile
	{
		public string SourcePath { get; set; }
		public string TargetPath { get; set; }
	}

	public class ManifestOsSet
	{
		public Collection<ManifestFile> Windows { get; set; }
	}

	public class ManifestInstaller
	{
	}

	public class ConfigurationSetting
	{
		public string KeyName { get; set; }
		public ConfigurationSettingType Type { get; set; }
		public string DefaultValue { get; set; }
		public MultiLanguageString Name { get; set; }
		public MultiLanguageString Description { get; set; }
		public MultiLanguageString UnitType { get; set; }
		public bool AllowEmpty { get; set; }
		public string Regex { get; set; }
		public Collection<TypeValue> SelectOptions { get; set; }
	}

	public class ModuleManifest
	{
		public string EntryPoint { get; set; }
		public UniteModuleOwner Owner { get; set; }
		public MultiLanguageString Description { get; set; }
		public ManifestOsSet Files { get; set; }
		public Collection<ManifestInstaller> Installers { get; set; }
		public Version MinimumUniteVersion { get; set; }
		public Guid ModuleId { get; set; }
		public Version ModuleVersion { get; set; }
		public MultiLanguageString Name { get; set; }
		public Collection<ConfigurationSetting> Settings { get; set; }
	}
}
