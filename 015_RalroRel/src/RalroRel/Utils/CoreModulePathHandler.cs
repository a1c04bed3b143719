using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Module;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace RalroRel.Utils
{
    public class CoreModulePathHandler : IModulePathHandler
    {
        public FileInfo GetZipFile(string moduleName, bool throwErrorIfNotFound)
        {
            foreach (var entry in EnvironmentSettings.BaseModulesSourcePath?.Split(Path.PathSeparator) ?? new string[0])
            {
                var path = new FileInfo(Path.Combine(BaseDirectoryConstant.BaseDirectory, entry, moduleName + ".zip"));
                if (path.Exists)
                {
                    return path;
                }
            }

            if (throwErrorIfNotFound)
            {
                throw new FileNotFoundException("Could not find module source for '" + moduleName + "'.");
            }

            return new FileInfo("__" + moduleName + "__hope_this_does_not_exist__.zip");
        }

        public string GetDeployPath(string moduleName, bool throwErrorIfNotFound)
        {
            string uiDestinationModuleFolder = Path.Combine(GetBaseDeployPath(throwErrorIfNotFound), moduleName);

            if (!Directory.Exists(uiDestinationModuleFolder) && !throwErrorIfNotFound)
            {
                Directory.CreateDirectory(uiDestinationModuleFolder);
            }
            else if (!Directory.Exists(uiDestinationModuleFolder))
            {
                throw new DirectoryNotFoundException("Could not find module destination folder '" + uiDestinationModuleFolder + "'.");
            }

            return uiDestinationModuleFolder;
        }

        public string GetBaseDeployPath(bool throwErrorIfNotFound)
        {
            string uiDestinationModuleFolder = Path.Combine(BaseDirectoryConstant.BaseDirectory, EnvironmentSettings.BaseModulesTargetPath);

            if (!Directory.Exists(uiDestinationModuleFolder) && !throwErrorIfNotFound)
            {
                Directory.CreateDirectory(uiDestinationModuleFolder);
            }
            else if (!Directory.Exists(uiDestinationModuleFolder))
            {
                throw new DirectoryNotFoundException("Could not find module destination folder '" + uiDestinationModuleFolder + "'.");
            }

            return uiDestinationModuleFolder;
        }
    }
}
