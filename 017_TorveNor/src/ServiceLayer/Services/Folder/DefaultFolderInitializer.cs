/*
 * Seeds the folder tree at startup. When no root folder has the designer-project or app-store
 * behavior, it creates the fixed-ID "My Apps" root and gives the designers group full rights. It
 * then makes sure a hidden "App Details" folder exists under that ID.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    internal class DefaultFolderInitializer : IInitializable
    {
        public void Initialize()
        {
			// make sure there can be only one root folder
			if (!new ORM<Folder>().Fetch(new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.IsNull, true) }, false, false).Where(rf => rf.FolderBehaviorType != null && (rf.FolderBehaviorType.Equals(typeof(DesignerProjectFolder).FullName) || rf.FolderBehaviorType.Equals(typeof(TorveNor.Design.AppStoreFolderBehavior).FullName))).Any())
            {
                // The fixed ID lets the details folder below name this root as its parent without
                // looking it up.
                Folder folder = new Folder
                {
                    FolderID = "MY__DESIGNS__FOLDER__ID",
                    FolderBehaviorType = typeof(TorveNor.Design.AppStoreFolderBehavior).FullName,
                    EntityName = "My Apps"
                };
                folder.Store();
                // This call comes after Store, so the permission is attached to a folder that has
                // already been saved.
                FolderService.Instance.AddGroupPermission(new SystemUserContext(), folder.FolderID, "DESIGNERS GROUP", FolderPermission.All);
            }

            // This check runs on every start, whether or not the root was just created, so a
            // missing details folder is recreated and an existing visible one is hidden again.
            Folder appDetailFolder = FolderService.Instance.GetByID(new SystemUserContext(), "APP STORE DETAILS FOLDER");
            if (appDetailFolder == null)
            {
                new Folder
                {
                    FolderID = "APP STORE DETAILS FOLDER",
                    FolderBehaviorType = typeof(AppStoreDetailsFolderBehavior).FullName,
                    EntityName = "App Details",
                    EntityFolderID = "MY__DESIGNS__FOLDER__ID",
                    Hidden = true
                }.Store();
            }
            else if (!appDetailFolder.Hidden)
            {
                appDetailFolder.Hidden = true;
                appDetailFolder.Store();
            }
        }
    }
}
