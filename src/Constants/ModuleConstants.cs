/*
 * Fixed identity, manifest text and deployment file list for the plugin. ModuleId matters most:
 * each message model parses it into a Guid and uses it as both source and target module, so every
 * command message is addressed from and to this same id.
 */
using System.Collections.ObjectModel;
using Intel.Unite.Common.Manifest;

namespace AppLauncherHubModule.Constants
{
    public static class ModuleConstants
    {
        /// <summary>
        /// Must stay a valid Guid string, because the models call new Guid on it each time they
        /// build a message, and that constructor throws on a malformed value.
        /// </summary>
        public const string ModuleId = "9c860efc-0dde-43d3-9dd7-1d7e4772ec0b";
        public const string ManifestMinimumUniteVersion = "1.0.0.0";
        public const string Description = "Intel Unite® Plugin for welvoDex Launching";
        public const string Copyright = "SyvoMex Corporation 2019-2020";
        public const string Name = "welvoDex Launcher Plugin";
        public const string Vendor = "SyvoMex Corporation";
        public const string ModuleEntryPoint = "welvoDexIntelUnitePlugin.dll";
        public const string HostedApplicationWindowCaption = "welvoDex MainWindow";
        public const string HostedApplicationWindowClass = "";
        /// <summary>
        /// A delay of 7.5 seconds, expressed in milliseconds.
        /// </summary>
        public const int ApplicationLoadingDelayMilliseconds = 7500;

        public const string AppName = "WhiteBoard";
        public const string HubIconTitle = "welvoDex";

        /// <summary>
        /// Each entry pairs a source and a target path with the same file name. The entry-point DLL
        /// named by ModuleEntryPoint comes first, followed by its dependencies.
        /// </summary>
        public static Collection<ManifestFile> ModuleFiles = new Collection<ManifestFile>
        {
            new ManifestFile {SourcePath = "welvoDexIntelUnitePlugin.dll", TargetPath = "welvoDexIntelUnitePlugin.dll"},
            new ManifestFile {SourcePath = "Newtonsoft.Json.dll", TargetPath = "Newtonsoft.Json.dll"},
            new ManifestFile { SourcePath = "Ninject.dll", TargetPath= "Ninject.dll"},
            // The Bitmap in Properties/Resources.resx is read through System.Resources.Extensions and these DLLs.
            new ManifestFile { SourcePath = "System.Resources.Extensions.dll", TargetPath = "System.Resources.Extensions.dll" },
            new ManifestFile { SourcePath = "System.Memory.dll", TargetPath = "System.Memory.dll" },
            new ManifestFile { SourcePath = "System.Buffers.dll", TargetPath = "System.Buffers.dll" },
            new ManifestFile { SourcePath = "System.Numerics.Vectors.dll", TargetPath = "System.Numerics.Vectors.dll" },
            new ManifestFile { SourcePath = "System.Runtime.CompilerServices.Unsafe.dll", TargetPath = "System.Runtime.CompilerServices.Unsafe.dll" }
        };
    }
}
