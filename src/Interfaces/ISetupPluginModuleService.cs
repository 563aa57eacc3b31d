/*
 * Supplies the module's Unite info and manifest objects for plugin setup.
 */
using Intel.Unite.Common.Manifest;
using Intel.Unite.Common.Module.Common;

namespace AppLauncherHubModule.Interfaces
{
    public interface ISetupPluginModuleService
    {
        ModuleInfo GetInfo();
        ModuleManifest GetManifest();
    }
}
