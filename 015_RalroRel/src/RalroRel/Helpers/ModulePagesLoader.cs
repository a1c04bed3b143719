/*
 * Serves the files from every synced module's WebPages-Imported folder, the folder where
 * WebHostHelper.DeployWebPages unzips web pages.
 */
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Immutable;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor;
using TorveNor.ServiceLayer;

namespace RalroRel.Helpers
    {
    public class ModulePagesLoader : ModuleResourceLoader
        {
        public ModulePagesLoader() : base("WebPages-Imported")
            {

            }
        }
    }
