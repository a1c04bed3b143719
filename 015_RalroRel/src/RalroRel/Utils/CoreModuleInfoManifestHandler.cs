using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Module;
using System.IO;
using System.Runtime.CompilerServices;

namespace RalroRel.Utils
{
    public class CoreModuleInfoManifestHandler : IModuleInfoManifestHandler
    {
        public ModuleInfoManifest LoadManifest()
        {
            return ModuleInfoManifest.Load(Path.Combine(BaseDirectoryConstant.BaseDirectory, EnvironmentSettings.ModulesManifestFile));
        }
    }
}
