/*
 * Gives instance folders their system-defined behaviour in the portal: a fixed type name,
 * InstanceData as extension data, event sending on save and add, and three instance view pages.
 * For the folder header it builds an HTML summary from the folder's InstanceData, the server
 * instance status and whether the database exists. It trims the base action list to navigation,
 * "Manage" and "Open" actions. Import, export and InstanceActionsBuilder actions are added only
 * for portal administrators or accounts whose effective permission on the folder includes CanAdd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class InstanceFolderBehavior : SystemFolderBehavior
    {
        private static Log log = new Log(typeof(InstanceFolderBehavior));
        private const string STATISTICS_PAGE_ID = "01a7e892-2b97-444c-a7d3-3d93f56b6e22";
        private const string HISTORY_PAGE_ID = "ea91cc38-4423-45f6-ab75-a8b3f28e2909";
        /// <summary>
        /// Returning false from this and from CanBeUnset means users can neither assign this
        /// behaviour to a folder nor remove it.
        /// </summary>
        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override string GetFolderShortTypeName(Folder.Folder f)
        {
            return "Instance";
        }

        public override Type GetFolderExtensionDataType()
        {
            return typeof(InstanceData);
        }

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return true;
        }

        public override bool? ShowInTreeView()
        {
            return true;
        }

        public override bool? GetSendEventsOnFolderSave()
        {
            return true;
        }

        public override bool? GetSendEventsOnFolderOwnedDataSave()
        {
            return true;
        }

        public override bool? GetSendEventsOnAddingToFolder()
        {
            return true;
        }

        /// <summary>
        /// Only the header form is built here; every other request goes to the base class. Values
        /// pass through CreateNewParagraph, which HTML-encodes them. Prototype instances get a
        /// red-styled name.
        /// </summary>
        public override string GetFolderEntityDescription(Folder.Folder f, string currentDescription, bool forHeader)
        {
            if (forHeader)
            {
                var instanceData = InstanceData.GetFromFolder(f);
                StringBuilder desc = new StringBuilder();

                desc.Append("<html><body>");

                if (instanceData.IsPrototype())
                {
                    desc.Append($"<h2>System Prototype Instance <span style=\"font-weight:bold; color:red;\">[{WebUtility.HtmlEncode(instanceData.InstanceName)}]</span> </h2>");
                }
                else
                {
                    desc.Append($"<h2>Instance [{WebUtility.HtmlEncode(instanceData.InstanceName)}]</h2>");
                }

                // A null EnableClustering fails this check, so status appears only when clustering
                // is explicitly off and exactly one server instance exists. Started shows green,
                // Stopped red, and any other status gray.
                if (instanceData.EnableClustering == false)
                {
                    var serverInstances = ServerInstanceService.Instance.GetByInstance(UserContextHolder.GetCurrent(), f.FolderID);
                    if (serverInstances.Length == 1)
                    {
                        var color = "gray";
                        switch (serverInstances[0].Status)
                        {
                            case InstanceStatus.Started:
                                color = "green";
                                break;
                            case InstanceStatus.Starting:
                            case InstanceStatus.Failed:
                                color = "gray";
                                break;
                            case InstanceStatus.Stopped:
                                color = "red";
                                break;
                        }
                        desc.Append(this.CreateNewParagraph("Status", serverInstances[0].Status.ToString(), color));
                    }
                }

                desc.Append(this.CreateNewParagraph("Automatically Restart", instanceData.AutoStart.ToString()));

                if (instanceData.HostingConfiguration != null)
                {
                    desc.Append(this.CreateNewParagraph("Hosting Configuration", instanceData.HostingConfiguration.EntityName));
                }
                // Size is shown only when the database already exists, e.g. "inst1 at db01 (250
                // MB)"; otherwise the text reads "not exists yet".
                desc.Append(this.CreateNewParagraph("Database", string.Format("{0} at {1} ({2})", instanceData.DatabaseName, instanceData.DatabaseServerName, InstanceDatabaseHelper.DatabaseExists(instanceData) ? instanceData.DatabaseSizeMb.ToString() + " MB" : "not exists yet")));

                if (!instanceData.LastLoginDate.HasValue)
                {
                    desc.Append(this.CreateNewParagraph("Last Login", "Never"));
                }
                else
                {
                    desc.Append(this.CreateNewParagraph("Last Login", instanceData.LastLoginDate.ToString()));
                }
                // A null EnableClustering is shown as "Off".
                desc.Append(this.CreateNewParagraph("Clustering Mode", instanceData.EnableClustering.GetValueOrDefault(false) ? $"On - {instanceData.NumberOfServers} servers" : "Off")); 
                desc.Append(this.CreateNewParagraph("Statistical Tracking", instanceData.EnableStatisticalTracking ? "On": "Off"));
                desc.Append(this.CreateNewParagraph("Number of assigned users", instanceData.NumberOfUsers.ToString()));
                
                if (!string.IsNullOrEmpty(instanceData.WorkQueueWorker))
                {
                    desc.Append(this.CreateNewParagraph("Worker Profile", instanceData.WorkQueueWorker));
                }

                if (!string.IsNullOrEmpty(f.EntityDescription))
                {
                    desc.Append(this.CreateNewParagraph("Description", f.EntityDescription));
                }

                desc.Append("</body></html>");
                return desc.ToString();
            }
            else
            {
                return base.GetFolderEntityDescription(f, currentDescription, forHeader);
            }
        }

        /// <summary>
        /// The text is encoded and null becomes "n/a", but the caption is inserted as is. A
        /// non-empty color adds bold colored styling to the value.
        /// </summary>
        private string CreateNewParagraph(string caption, string text, string color = "")
        {
            if (!string.IsNullOrEmpty(color))
            {
                return $"<p><span style=\"font-weight:bold\">{caption}: </span><span style=\"font-weight:bold; color:{color};\">{WebUtility.HtmlEncode(text ?? "n/a")}</span></p>";
            }

            return $"<p><span style=\"font-weight:bold\">{caption}: </span><span>{WebUtility.HtmlEncode(text ?? "n/a")}</span></p>";
        }

        /// <summary>
        /// A null base result is treated as empty. Import and Export are searched for in
        /// proposedActions, not in the filtered list, so they return only through the permission
        /// branch.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actionList = 
                (base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[] { })
              .Where(a => a is NavigateToFolderAction || a.Category == "Manage" || a.Category == "Open")
              .ToList();

            var account = UserContextHolder.GetCurrent().GetAccount();
            bool isAdmin = account.GetUserRights<PortalAdministratorModuleRight>() != null;
            var permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.EntityFolderID, account.AccountID);
            // Bitmask test: true only when the CanAdd bit is set in the effective permission,
            // which is read with a system context for the current account.
            var addFolderPermission = (int)FolderPermission.CanAdd == ((int)FolderPermission.CanAdd & (int)permission);
            if (isAdmin || addFolderPermission)
            {

                var importAction = proposedActions.FirstOrDefault(act => act.Name == "Import");
                if (importAction != null)
                {
                    actionList.Add(importAction);
                }

                var exportAction = proposedActions.FirstOrDefault(act => act.Name == "Export");
                if (exportAction != null)
                {
                    actionList.Add(exportAction);
                }

                InstanceActionsBuilder actionsBuilder = new InstanceActionsBuilder(folder);
                actionList.AddRange(actionsBuilder.GetActions());
            }

            return actionList.ToArray();
        }

        /// <summary>
        /// The three instance pages are appended after the base pages, with orders 0, 1 and 2.
        /// "Instance Management" matches the name returned by GetDefaultPageName.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder.Folder folder)
        {
            List<ViewPageData> pages = new List<ViewPageData>(base.GetViewPages(folder));

            pages.Add(new SilverlightPortalPage("Instance Management", 0, null, "4e1ea695-6a54-4d40-8a08-f576272bf300", DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            pages.Add(new SilverlightPortalPage("Instance Statistics", 1, null, STATISTICS_PAGE_ID, DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            pages.Add(new SilverlightPortalPage("Instance History", 2, null, HISTORY_PAGE_ID, DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight));
            return pages.ToArray();
        }

        public override string GetDefaultPageName(Folder.Folder folder)
        {
            return "Instance Management";
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.DefaultTimeCache";
        }

        /// <summary>
        /// Every flow constant is copied into the folder each time the additional view data is
        /// requested, and the base result is returned after that.
        /// </summary>
        public override DataPair[] GetAdditionalFolderViewData(Folder.Folder f)
        {
            SystemConstantsUtility.CopyConstants(f, FlowConstant.GetAllConstants());

            return base.GetAdditionalFolderViewData(f);
        }

        public override bool IsAdditionalFolderViewDataReadOnly(Folder.Folder folder, FolderPermission currentUserPermissions)
        {
            return false;
        }

        public override bool CanDeleteFolder(string folderID)
        {
            return true;
        }

    }

}
