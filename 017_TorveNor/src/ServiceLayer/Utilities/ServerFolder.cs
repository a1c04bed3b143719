/*
 * Folder behavior for the system folder that holds hosting servers. It inherits permissions, names
 * itself "Hosting Servers" and cannot be unset. The folder may hold only servers, access rights
 * and subfolders. It adds three creation actions: register a shared server, register a server
 * image and create a server group. Each action opens an edit form and passes the filled object to
 * one of the handler methods here. It also adds a "Servers" page, which is the default page.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Services.ServerManagement.AmazonHostingDataTypes;

namespace TorveNor.ServiceLayer.Utilities
{
    public class ServerFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }
        public override string GetFolderShortTypeName(Folder f)
        {
            return "Hosting Servers";
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            // The actions from the base class are kept, and a null result is treated as an empty
            // list.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // The form starts with group picking on and the default group name filled in. The
            // handler is RegisterServer, which forwards to the servers service.
            actions.Add(new EditObjectAction(typeof(TorveNor.ServiceLayer.Services.ServerManagement.Server), "Register Shared Server", "Registers new server", null, "Register Shared Server", new Server { PickGroup = true, GroupName = ServerGroupData.GetDefaultGroupName() },
                RegisterServer) { Order = 0, DisplayType = ActionDisplayType.Primary, AllowGroupActions = false, OkActionName = "REGISTER", CancelActionName = null });

            // The image form starts from an empty object and is saved by SaveNewAMI.
            actions.Add(new EditObjectAction(typeof(TorveNor.ServiceLayer.Services.ServerManagement.AmazonHostingDataTypes.EC2ServerImage),
               "Register Server Image", "Registers new server image for use in launching.", null, "Register Server Image", new EC2ServerImage(),
               SaveNewAMI) { Order = 0, DisplayType = ActionDisplayType.Primary, AllowGroupActions = false, OkActionName = "REGISTER", CancelActionName = null });

            // The group action gets Order 1, while the two register actions get 0.
            actions.Add(new EditObjectAction(typeof(ServerGroupInfo),
               "Register Server Group", "Creates group folder", null, "New Group", new ServerGroupInfo(),
               AddServerGroup) { Order = 1, DisplayType = ActionDisplayType.Primary });

            return actions.ToArray();
        }

        public void RegisterServer(AbstractUserContext userContext, Object newServer)
        {
            // A direct cast, so an object of any other type throws InvalidCastException.
            Server server = (Server)newServer;
            ServersService.Instance.RegisterServer(userContext, server);
        }

        /// <summary>
        /// Stores the image entity through the ORM directly rather than through the servers
        /// service.
        /// </summary>
        public void SaveNewAMI(AbstractUserContext userContext, Object newAMI)
        {
            EC2ServerImage eC2ServerImage = (EC2ServerImage)newAMI;
            TorveNor.Data.ORMapper.ORM<EC2ServerImage> hostedImageORM = new TorveNor.Data.ORMapper.ORM<EC2ServerImage>();
            hostedImageORM.Store(eC2ServerImage);
        }
        void AddServerGroup(AbstractUserContext userContext, object obj)
        {
            // Uses "as", so a null or wrongly typed object ends in a LoggedException naming the
            // expected type.
            ServerGroupInfo groupInfo = obj as ServerGroupInfo;
            if (groupInfo == null)
            {
                throw new LoggedException(typeof(ServerGroupInfo).Name + " is not provided");
            }

            ServersService.Instance.CreateServerGroup(userContext, groupInfo);
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Only servers, access-right entries and folders may be placed here; every other
            // entity is refused.
            return folderEntity is Server || folderEntity is AbstractFolderAccessRight || folderEntity is Folder;
        }

        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Page id passed to the servers portal page added in GetViewPages.
        /// </summary>
        private const String SERVERS_PAGE_ID = "90926871-3fce-4f2d-8e99-b4dd4a741ce0";

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> pages = new List<ViewPageData>();
            pages.AddRange(base.GetViewPages(folder));
            // The page is named "Servers", the same name GetDefaultPageName returns, and it lists
            // three display types.
            pages.Add(new SilverlightPortalPage("Servers", 0, null, SERVERS_PAGE_ID,
            DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            return pages.ToArray();
        }

        public override string GetDefaultPageName(Folder folder)
        {
            return "Servers";
        }

        public override bool CanDeleteFolder(string folderID)
        {
            return true;
        }
    }
}
