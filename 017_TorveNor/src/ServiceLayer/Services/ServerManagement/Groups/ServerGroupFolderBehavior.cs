/*
 * Customizes how a server-group folder behaves: which actions it offers, how it is described and
 * displayed, and what it may contain. GetFolderActions builds on the base action list and appends
 * register-server, edit-settings and, except for the default group, delete actions. Their
 * callbacks are RegisterServerInGroup, EditServerGroup and DeleteGroup. The group's settings,
 * including its URL, live in ServerGroupData, the extension data type declared here, which the
 * description, edit and delete paths read or write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Groups
{
    public class ServerGroupFolderBehavior : SystemFolderBehavior
    {
        private static Log log = new Log(typeof(ServerGroupFolderBehavior));

        private const string SERVER_GROUP_PAGE_ID = "1b23a2bc-aaaa-4bd0-ad6e-68f603d9750e";

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The base may return null, so an empty array stands in to keep the list usable.
            List<BaseActionType> acts = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // The template Server is pre-bound to this folder's ID, so a server registered through
            // the form lands in this group.
            acts.Add(new EditObjectAction(
                typeof(Server),
                "Register Server In Group",
                "Registers new server in the group",
                null, "Register Server In Group", new Server()
                {
                    EntityFolderID = folder.FolderID
                }, RegisterServerInGroup)
            {
                Order = 0,
                DisplayType = ActionDisplayType.Primary,
                AllowGroupActions = false,
                OkActionName = "REGISTER",
                CancelActionName = null
            });

            // Edit the group... 
            acts.Add(new EditObjectAction(
                typeof(ServerGroupInfo),
                "Settings",
                "Edit group settings",
                null, "Edit group settings", new ServerGroupInfo(folder),
                EditServerGroup)
            {
                Order = 1,
                DisplayType = ActionDisplayType.Primary,
                AllowGroupActions = false,
                OkActionName = "SAVE",
                CancelActionName = null
            });

            //do not show Delete Group for the DEFAULT SERVER GROUP
            if (folder.FolderID != "DEFAULT SERVER GROUP")
            {
                // Delete is offered only when the folder ID differs from the literal default-group
                // ID.
                acts.Add(new YesNoAction(
                    "Delete Group",
                    "Deletes server group",
                    null, DeleteGroup, "Delete server group",
                    "Are you sure you want to delete this server group?")
                {
                    DisplayType = ActionDisplayType.Secondary
                });
            }

            return acts.ToArray();
        }

        /// <summary>
        /// Removes the group's extension record first, if one exists, then the folder itself; a
        /// missing record does not stop folder deletion.
        /// </summary>
        private void DeleteGroup(AbstractUserContext userContext, string entityID)
        {
            var serverGroup = ServerGroupData.GetByFolderId(entityID);
            serverGroup?.Delete();

            FolderService.Instance.DeleteFolder(userContext, entityID, false);
        }

        #region Get/Set Methods

        public override string GetFolderEntityDescription(Folder.Folder f, string currentDescription, bool forHeader)
        {
            // Throws instead of rendering a partial description, because the URL line depends on
            // this data.
            var data = f.GetExtensionData<ServerGroupData>();
            if (data == null)
                throw new LoggedException($"ServerGroupData is not found for the folder: { f.FolderID }");

            var desc = new StringBuilder();
            // Each stored value is HTML-encoded before going into the markup; the description
            // paragraph is omitted when it is null or empty.
            desc.AppendFormat("<p><span style=\"font-weight:bold\">Name: </span><span>{0}</span></p>", WebUtility.HtmlEncode(f.EntityName));
            if (!string.IsNullOrEmpty(f.EntityDescription))
                desc.AppendFormat("<p><span style=\"font-weight:bold\">Description: </span><span>{0}</span></p>", WebUtility.HtmlEncode(f.EntityDescription));
            desc.AppendFormat("<p><span style=\"font-weight:bold\">URL: </span><span>{0}</span></p>", WebUtility.HtmlEncode(data.Url));

            return "<html><body>" + desc.ToString() + "</body></html>";
        }

        public override Type GetFolderExtensionDataType()
        {
            return typeof(ServerGroupData);
        }

        public override string GetFolderShortTypeName(Folder.Folder f)
        {
            return "Server Group";
        }

        public void RegisterServerInGroup(AbstractUserContext userContext, object newServer)
        {
            Server s = (Server)newServer;
            ServersService.Instance.RegisterServer(userContext, s);
        }

        private void EditServerGroup(AbstractUserContext userContext, object obj)
        {
            if (!(obj is ServerGroupInfo sgInfo))
                throw new LoggedException("ServerGroupInfo is not provided");

            // A null build result or a non-ServerGroupInfo object raises LoggedException, so
            // nothing is stored.
            var newData = sgInfo.BuildGroupData();
            if (newData == null)
                throw new LoggedException("ServerGroupInfo has no data to edit");

            newData.Store();
        }
        #endregion

        public override ViewPageData[] GetViewPages(Folder.Folder folder)
        {
            // Appends one Server Group portal page, identified by SERVER_GROUP_PAGE_ID, after
            // whatever pages the base provides.
            return base.GetViewPages(folder).Concat(new ViewPageData[] { new SilverlightPortalPage("Server Group", 0, null, SERVER_GROUP_PAGE_ID, DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight) }).ToArray();

        }

        //these are allowable types of entities under Server Groups
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Only servers, access-right entries and history folders may be placed under a group.
            return folderEntity is Server
                || folderEntity is AbstractFolderAccessRight
                || folderEntity.IsHistoryFolder();
        }

        /// <summary>
        /// The protection for the default group shown here is the hidden Delete action.
        /// </summary>
        public override bool CanDeleteFolder(string folderID)
        {
            return true;
        }
    }
}
