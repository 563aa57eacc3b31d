/*
 * Wraps the platform configuration manager behind IConfigurationService so module property lookups
 * go through one injectable service, with no caching or filtering added.
 */
using AppLauncherHubModule.Interfaces;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Logging;
using System;
using System.Collections.Generic;

namespace AppLauncherHubModule.Services
{
	public class ConfigurationService : IConfigurationService
	{
		private IConfigurationManager _configurationManager;

		public ConfigurationService(IConfigurationManager configurationManager)
		{
			_configurationManager = configurationManager;
		}

		/// <summary>
		/// Forwards the call as is; the result and any behaviour for an unknown moduleId come from
		/// the manager.
		/// </summary>
		public List<ConfigurationProperty> GetModuleProperties(Guid moduleId)
		{
			return _configurationManager.GetModuleProperties(moduleId);
		}
	}
}
