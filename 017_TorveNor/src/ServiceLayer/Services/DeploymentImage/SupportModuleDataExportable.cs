/*
 * Serializable copy of one SupportModuleData entry: name, version, package size, last modified
 * time and build details.
 */
using System;
using TorveNor.ServiceLayer.Services.Support;

namespace TorveNor.ServiceLayer.Services.DeploymentImage
{
    [Serializable]
    public class SupportModuleDataExportable
    {
        public SupportModuleDataExportable() { }

        /// <summary>
        /// Copies each of the six fields one to one, without any transformation.
        /// </summary>
        public SupportModuleDataExportable(SupportModuleData data)
        {
            ModuleName = data.ModuleName;
            ModuleVersion = data.ModuleVersion;
            PackageSize = data.PackageSize;
            LastMod = data.LastMod;
            BuiltBy = data.BuiltBy;
            BuiltOn = data.BuiltOn;
        }

        public string ModuleName { get; set; }
        public string ModuleVersion { get; set; }
        public long PackageSize { get; set; }
        public DateTime LastMod { get; set; }
        public string BuiltBy { get; set; }
        public DateTime BuiltOn { get; set; }
    }
}
