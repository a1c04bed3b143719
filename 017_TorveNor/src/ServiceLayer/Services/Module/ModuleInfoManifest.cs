/*
 * Holds the ModuleInfo entries read from an XML manifest and exposes them as a lazily loaded
 * shared instance. INSTANCE asks the static Handler to load the manifest on first access and
 * caches the result. Assigning a different Handler before that first access changes where the
 * manifest comes from.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Module;
using ICSharpCode.SharpZipLib.Zip;

namespace TorveNor.ServiceLayer.Services.Module
{
    [Serializable]
    public class ModuleInfoManifest : IModuleInfoManifestHandler
    {
        public static IModuleInfoManifestHandler Handler = new ModuleInfoManifest();

        public ModuleInfo[] AllModuleInfos { get; set; }
        static ModuleInfoManifest internalInstance;
        public static ModuleInfoManifest INSTANCE
        {
            // The manifest is read only when the cached instance is still null; later calls reuse
            // the same object.
            get { return internalInstance ?? (internalInstance = Handler.LoadManifest()); }
        }

        public ModuleInfoManifest LoadManifest()
        {
            // The path is AllModules.xml inside an AvailableModules folder under the deploy path
            // for "Decisions.Local".
            return Load(Path.Combine(Path.Combine(ModulePath.GetDeployPath("Decisions.Local"), "AvailableModules"), "AllModules.xml"));
        }
        public static ModuleInfoManifest Load(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
                return (ModuleInfoManifest)new XmlSerializer(typeof(ModuleInfoManifest)).Deserialize(stream);
        }
    }
}
