/*
 * Creates the "Getting Started" root node folder once, on the first application boot, for Control,
 * User and Unmanaged hosts. It counts SystemBootRecord rows and, when there are at most one,
 * fetches the root_node_folder row whose folder_id equals a fixed key. If no row comes back, it
 * stores a new enabled folder under Constants.ROOT_NODE_FOLDER_ID, placed above the normal root
 * folders.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.RootNodes;
using System;

namespace RenroNix.BootInitializers
{
    public class InitializeGettingStartedFolder : IBootInitializable
    {
        private Log log = new Log(typeof(InitializeGettingStartedFolder));

        /// <summary>
        /// Fixed key used both to look the folder up and as the new folder's FolderID, so a second
        /// run finds the row it stored.
        /// </summary>
        const string GETTING_STARTED_FOLDER = "24e3657b-2fdf-11e9-bba1-08002714dd2e";
        
        public void Initialize()
        {
            long startupCount = new ORM<SystemBootRecord>().GetCount();

            // Zero or one boot records means this is the first boot; on every later boot the step
            // does nothing, so a folder removed after that is not recreated.
            if (startupCount <= 1)
            {
                ORM<RootNodeFolder> rootNodeFolderORM = new ORM<RootNodeFolder>();
                var gsf = rootNodeFolderORM.Fetch(new SimpleSelectStatement("root_node_folder", new AbstractWhereSet[] { new AndWhereSet(
                    new FieldWhereCondition("folder_id", QueryMatchType.Equals, GETTING_STARTED_FOLDER)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                ) }, null));

                // A null or empty result both mean the folder is absent.
                if (gsf == null || gsf.Length == 0)
                {
                    rootNodeFolderORM.Store(new RootNodeFolder()
                    {
                        FolderID = GETTING_STARTED_FOLDER,
                        IsEnabled = true,
                        EntityName = "Getting Started",
                        EntityFolderID = Constants.ROOT_NODE_FOLDER_ID,
                        OverrideName = "Getting Started",
                        FolderIndex = -100,
                        FolderPosition = FolderPosition.AboveNormalRootFolders
                    });
                }
            }
        }
        public int Ordinal { get { return 20000; } }
        public InitializableHost[] Environments { get { return new[] { InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged }; } }
        public InitializablePhase Phase { get { return InitializablePhase.ApplicationBoot; } }
        public string Name { get { return "Initialize Getting Started"; } }
    }
}
