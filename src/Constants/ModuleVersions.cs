namespace AppLauncherHubModule.Constants
{
    /// <summary>
    /// Describes the manifest layout, not the module build.
    /// </summary>
    public static class ModuleVersions
    {
        // This version is provided to indicate this manifest version down to the client and should remained unchanged until a new manifest is coded
        public const string ManifestVersion = "1.0.0.0";
    }
}
