/*
 * Abstraction that fetches a module's configuration properties by Guid and returns them as a list.
 */
using System;
using System.Collections.Generic;
using Intel.Unite.Common.Configuration;

namespace AppLauncherHubModule.Interfaces
{
    public interface IConfigurationService
    {  
         List<ConfigurationProperty> GetModuleProperties(Guid moduleId);
    }
}
