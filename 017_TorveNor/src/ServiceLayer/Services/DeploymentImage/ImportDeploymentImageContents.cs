/*
 * Boot initializer that imports the contents of a "DeploymentImage" directory under the local
 * import base exactly once. A processed.txt marker written after the import suppresses later runs.
 */
using TorveNor.ServiceLayer.Utilities;
using System;
using System.IO;

namespace TorveNor.ServiceLayer.Services.DeploymentImage
{
    class ImportDeploymentImageContents : IBootInitializable
    {
        private static readonly Log log = new Log("BootInitialization");

        public void Initialize()
        {
            // Creates and starts the shared ObjectsImporter only if none exists yet, so an
            // importer set up elsewhere is reused.
            if (RenroNix.ResourcesDirectoriesHelper.ObjectsImporter == null)
            {
                RenroNix.ResourcesDirectoriesHelper.ObjectsImporter = new ObjectsImporter();
                RenroNix.ResourcesDirectoriesHelper.ObjectsImporter.StartImport();
            }

            string deploymentImagePath = System.IO.Path.Combine(ObjectsImporter.GetLocalImportDirectoryBase().FullName, "DeploymentImage");

            if (System.IO.Directory.Exists(deploymentImagePath))
            {
                string markOfImport = System.IO.Path.Combine(deploymentImagePath, "processed.txt");
                // The marker's presence alone decides; deleting processed.txt makes the next boot
                // import the directory again.
                if (!System.IO.File.Exists(markOfImport))
                {
                    // ReadAllText throws if loginfo.txt is missing, which stops the import before
                    // any objects are added or the marker is written.
                    string originally = System.IO.File.ReadAllText(System.IO.Path.Combine(deploymentImagePath, "loginfo.txt"));
                    log.Warn(string.Format("Importing Deployment Image contents - installer was run by {0}.", originally));
                    RenroNix.ResourcesDirectoriesHelper.ObjectsImporter.AddObjectsFromDirectory(deploymentImagePath, null);
                    // The marker is written only after AddObjectsFromDirectory returns. If the
                    // import throws, no marker exists, and the import is attempted again on the
                    // next boot.
                    System.IO.File.WriteAllText(markOfImport, DateTime.Now.ToLongTimeString());
                }
            }
        }

        public int Ordinal { get { return 1410; } }

        /// <summary>
        /// Runs in the Unmanaged, Control and User hosts during the SystemBoot phase.
        /// </summary>
        public InitializableHost[] Environments { get { return new InitializableHost[] { InitializableHost.Unmanaged, InitializableHost.Control, InitializableHost.User }; } }
        public InitializablePhase Phase { get { return InitializablePhase.SystemBoot; } }
        public string Name { get { return "Import Deployment Image Contents"; } }

        public InstanceType InstanceType { get ; set; }
    }
}
