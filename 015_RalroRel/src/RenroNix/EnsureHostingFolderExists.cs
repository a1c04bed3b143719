/*
 * Seeds the hosting folder records at boot: HOSTING FOLDER, with SYSTEM FOLDER as its third
 * constructor argument, and four folders that pass HOSTING FOLDER there. Each folder has its own
 * behavior type name and description. A root-node entry then places HOSTING FOLDER among the
 * normal root folders. Every record is looked up before it is stored, so repeated boots add only
 * what is missing and never overwrite an existing record. HOSTING FOLDER is stored ahead of the
 * folders that name it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.RootNodes;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace RenroNix
{
    public class EnsureHostingFolderExists : IBootInitializable
    {
        public void Initialize()
        {
            var orm = new ORM<Folder>();
            // The check is by folder id only, so a folder that exists with a different name,
            // behavior or description is kept as it is.
            if (!orm.Exists("HOSTING FOLDER", false, false))
            {
                orm.Store(new Folder("HOSTING FOLDER", "Hosting", "SYSTEM FOLDER") { FolderBehaviorType = typeof(HostingFolder).FullName, EntityDescription = "Contains Hosting Customers and Servers" });
            }
            if (!orm.Exists("SERVERS FOLDER", false, false))
            {
                orm.Store(new Folder("SERVERS FOLDER", "Host Definitions", "HOSTING FOLDER") { FolderBehaviorType = typeof(ServerFolder).FullName, EntityDescription = "Hosting Server Definitions" });
            }
            if (!orm.Exists("HOSTING ALERTS FOLDER", false, false))
            {
                orm.Store(new Folder("HOSTING ALERTS FOLDER", "Alerts", "HOSTING FOLDER") { FolderBehaviorType = typeof(HostingAlertsFolder).FullName, EntityDescription = "Hosting Alerts and Information" });
            }
            if (!orm.Exists("HOSTING DATABASES FOLDER", false, false))
            {
                orm.Store(new Folder("HOSTING DATABASES FOLDER", "Databases", "HOSTING FOLDER") { FolderBehaviorType = typeof(TorveNor.ServiceLayer.Services.ServerManagement.HostingDatabasesFolderBehavior).FullName, EntityDescription = "Hosting Datababses and Connections" });
            }
            if (!orm.Exists("HOSTING EVENTS FOLDER", false, false))
            {
                orm.Store(new Folder("HOSTING EVENTS FOLDER", "Extensions", "HOSTING FOLDER") { FolderBehaviorType = typeof(TorveNor.ServiceLayer.Services.ServerManagement.HostingEventsFolderBehavior).FullName, EntityDescription = "Contains Hosting Events and Extensions" });
            }

            var rootFolderOrm = new ORM<RootNodeFolder>();
            // Root-node entries are matched by their folder_id column, with KeyFieldConverter
            // applied to the value. Any matching row, enabled or not, counts as present.
            if (!rootFolderOrm.Fetch(new SimpleSelectStatement("root_node_folder", new AbstractWhereSet[] { new AndWhereSet(new FieldWhereCondition("folder_id", QueryMatchType.Equals, "HOSTING FOLDER") { FieldConverter = new KeyFieldConverter() }) }, null), false, false).Any())
            {
                // FolderIndex 0 and the normal root-folder position are set only on this first
                // insert; later boots leave them unchanged.
                rootFolderOrm.Store(new RootNodeFolder()
                {
                    FolderID = "HOSTING FOLDER",
                    IsEnabled = true,
                    EntityName = "Hosting",
                    EntityFolderID = Constants.ROOT_NODE_FOLDER_ID,
                    FolderIndex = 0,
                    FolderPosition = FolderPosition.InNormalRootFolders
                });
            }
        }

        public int Ordinal
        {
            get { return 520; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[] { InitializableHost.Unmanaged };
            }
        }

        public InitializablePhase Phase
        {
            get
            {
                return InitializablePhase.SystemBoot;
            }
        }

        public string Name
        {
            get
            {
                return "Ensure Hosting Folders Exist";
            }
        }
    }
}
