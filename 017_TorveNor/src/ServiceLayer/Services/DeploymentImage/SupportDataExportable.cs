/*
 * Serializable snapshot of SupportData covering server identity, OS, processor count, portal
 * version and per-module details. It is built by copying each field and converting every module
 * into SupportModuleDataExportable.
 */
using System;
using TorveNor.ServiceLayer.Services.Support;

namespace TorveNor.ServiceLayer.Services.DeploymentImage
{
    [Serializable]
    public class SupportDataExportable
    {
        public SupportDataExportable() { }

        /// <summary>
        /// Copies scalar fields directly. Modules is rebuilt as a new array in the same order as
        /// data.Modules, and the foreach throws if data.Modules is null.
        /// </summary>
        public SupportDataExportable(SupportData data)
        {
            ServerName = data.ServerName;
            ServerIP = data.ServerIP;
            OSVersion = data.OSVersion;
            ProcessorCount = data.ProcessorCount;
            PortalVersion = data.PortalVersion;
            System.Collections.Generic.List<SupportModuleDataExportable> modules = new System.Collections.Generic.List<SupportModuleDataExportable>();
            foreach (SupportModuleData module in data.Modules)
            {
                modules.Add(new SupportModuleDataExportable(module));
            }
            Modules = modules.ToArray();
        }

        public string ServerName { get; set; }
        public string ServerIP { get; set; }
        public OperatingSystem OSVersion { get; set; }
        public int ProcessorCount { get; set; }
        public string PortalVersion { get; set; }
        public SupportModuleDataExportable[] Modules { get; set; }
    }
}
