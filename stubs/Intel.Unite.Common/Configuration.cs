// Stands in for the hub SDK (Intel.Unite.Common) and, in ModuleConfigurationManager, for the hub's
// store of module properties: only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Unite.Common.Core;

namespace Intel.Unite.Common.Configuration
{
	public class ConfigurationProperty
	{
		public KeyValuePair Property { get; set; }
	}

	public interface IConfigurationManager
	{
		List<ConfigurationProperty> GetModuleProperties(Guid moduleId);
	}

	/// <summary>
	/// The stand-in hub's configuration: serves one module's properties from a dictionary.
	/// </summary>
	public class ModuleConfigurationManager : IConfigurationManager
	{
		private readonly Guid _moduleId;
		private readonly IDictionary<string, string> _properties;

		public ModuleConfigurationManager(Guid moduleId, IDictionary<string, string> properties)
		{
			_moduleId = moduleId;
			_properties = properties;
		}

		public List<ConfigurationProperty> GetModuleProperties(Guid moduleId)
		{
			if (moduleId != _moduleId)
			{
				return new List<ConfigurationProperty>();
			}
			return _properties.Select(p => new ConfigurationProperty { Property = new KeyValuePair { Key = p.Key, Value = p.Value } }).ToList();
		}
	}
}
