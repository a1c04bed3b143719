/*
 * Resolves the ExportDeployment folder under the instance base directory and creates it on first
 * use, so callers get back a directory that exists.
 */
using TorveNor;
using System.IO;

namespace RenroNix.Modules
{
    public static class DeploymentImageImporter
    {
        public static DirectoryInfo GetLocalExportDirectoryBase()
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(TorveNor.ServiceLayer.Settings.InstanceSettings.BaseDirectory, "ExportDeployment"));
            if (!dir.Exists)
            {
                dir.Create();
            }

            return dir;
        }

        public static void BuildDeploymentImage()
        {
            
        }
    }
}
