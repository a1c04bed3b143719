/*
 * Supplies the knowledge-base folder type: which entities it may hold and which it may give up,
 * and which actions, view page and permission mode it offers. The list built by GetFolderActions
 * wires each create dialog to a private handler, which unpacks the dialog data and forwards it to
 * KnowledgeBaseService or FolderService. KnowledgeBaseJob is a persisted scheduled item that
 * toggles an alert's Hidden flag. After each run it either re-arms its job schedule for the
 * alert's HideUntil time or deactivates that schedule.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;

using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{
    /// <summary>
    /// Defines the actions a folder can take.
    /// </summary>
    public class KnowledgeBaseFolderBehavior : SystemFolderBehavior
    {


        /// <summary>
        /// Static, so it is shared by every instance; GetViewPages overwrites it on each call
        /// before reading it.
        /// </summary>
        private static ElementRegistration _KnowledgeBasePageElement;

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // A null entity is rejected outright rather than answered with false.
            if (folderEntity == null)
            {
                throw new ArgumentNullException("folderEntity");
            }

            // Seven entity kinds are accepted, each by its own type test; anything else falls
            // through to false.
            if (folderEntity is KnowledgeBaseItem)
            {
                return true;
            }
            if (folderEntity is TorveNor.ServiceLayer.Services.Folder.Folder)
            {
                return true;
            }
            if (folderEntity is TorveNor.ServiceLayer.Services.Document.Document)
            {
                return true;
            }
            if (folderEntity is Comment.Comment)
            {
                return true;
            }
            if (folderEntity is AbstractFolderAccessRight)
            {
                return true;
            }
            if (folderEntity is TorveNor.ServiceLayer.Services.ScheduledJob.JobSchedule)
            {
                return true;
            }
            if (folderEntity is TorveNor.ServiceLayer.Services.Notifications.Notification)
            {
                return true;
            }
            return false;
        }

        public override bool CanBeFavorites
        {
            get
            {
                return true;
            }
        }

        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var ret = new List<BaseActionType>();
            AbstractUserContext userContext = UserContextHolder.GetCurrent();

            // Permissions are read under a system context for the current user's account, so the
            // lookup itself is not limited by that user's own rights.
            FolderPermission permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, userContext.GetAccount().AccountID);
			
            // The proposed Move To and Delete Folder actions are dropped here, so the only
            // versions left are the ones added below under this folder's own conditions.
            ret.AddRange(proposedActions.Where(proposedAction => proposedAction.Name != "Move To" && proposedAction.Name != "Delete Folder"));

            // Each creation action below is offered only when the effective permissions contain
            // the CanAdd flag.
            if ((permissions & FolderPermission.CanAdd) == FolderPermission.CanAdd)
            {
                ret.Add(new GetTitleAndDescriptionAction("Create FAQ", "Adds a FAQ", new InvokeServiceParamMethod<TitleAndDescription>(AddFAQ), "Create FAQ", "FAQ Information", null, TextType.HTML)
                {
                    EnsureTitleNotEmpty = true,
                    EnsureDescriptionNotEmpty = true,
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    OkActionName = "SAVE",
                    CancelActionName = null
                });
                ret.Add(new GetTitleAndDescriptionAction("Create Article", "Adds a Article", new InvokeServiceParamMethod<TitleAndDescription>(AddArticle), "Create Article", "Article Information", null, TextType.HTML)
                {
                    EnsureTitleNotEmpty = true,
                    EnsureDescriptionNotEmpty = true,
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    OkActionName = "SAVE",
                    CancelActionName = null

                });
                // The dialog is seeded with a new ExternalLink for this folder; AddLink receives
                // the edited object when the user confirms.
                ret.Add(new EditObjectAction(typeof(ExternalLink), "Create External Link", "Adds an External Link", "Add ExternalLink", new ExternalLink(folder.FolderID), null, new SetValueDelegate(AddLink))
                {
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    OkActionName = "ADD LINK",
                    CancelActionName = null

                });
                // Unlike the other create actions, this one calls DocumentService directly instead
                // of going through a private handler.
                ret.Add(new GetTitleDescriptionAndFileAction("Add Document", "Add a new document", new InvokeServiceParamMethod<TitleDescriptionAndFile>((context, entityId, data) =>
                {
                    DocumentService.Instance.AddDocument(context, entityId, data);
                }), "Add Document", "Add New Document", null, TextType.HTML)
                {
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    EnsureFileNotEmpty = true,
                    OkActionName = "ADD DOCUMENT",
                    CancelActionName = null

                });
                ret.Add(new EditObjectAction(typeof(Alert), "Create Alert", "Adds an Alert", "Add Alert", new Alert(folder.FolderID), null, new SetValueDelegate(AddAlert))
                {
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    OkActionName = "CREATE ALERT",
                    CancelActionName = null

                });
                ret.Add(new EditObjectAction(typeof(InternalLink), "Create Internal Link", "Adds an Internal Link", "Add InternalLink", new InternalLink(folder.FolderID), null, new SetValueDelegate(AddInternalLink))
                {
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    OkActionName = "ADD LINK",
                    CancelActionName = null

                });
                // Adding a category changes the folder tree, so it refreshes both the tree and the
                // owning folder.
                ret.Add(new GetStringAction("Add Folder/Category", "Adds a Folder or Category", new InvokeServiceParamMethod<string>(AddCategory), "Add Folder/Category", "Input Folder/Category Name :", string.Empty, GetTextType.ShortText)
                {
                    EnforceNotEmptyRule = true,
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    OkActionName = "ADD",
                    CancelActionName = null

                });
            }

            // The knowledge-base root itself can never be deleted; any other folder needs the
            // CanDelete flag.
            if ((folder.FolderID != "SYSTEM/KNOWLEDGE BASE") && ((permissions & FolderPermission.CanDelete) == FolderPermission.CanDelete))
            {
                ret.Add(new YesNoAction("Delete Folder",
                    "Deletes Folder",
                    "Manage",
                    new InvokeServiceMethod(FolderService.Instance.Delete),
                    "Delete Folder",
                    "Are you sure you want to delete this folder?")
                {
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder
                });
            }

            // Move To is offered for every folder except the root, and no permission flag is
            // tested for it.
            if (folder.FolderID != "SYSTEM/KNOWLEDGE BASE")
            {
                #region Move To Folder
                ret.Add(new SelectFolderAction("Move To",
                    "Moves entity to a folder",
                    "Manage",
                    new InvokeServiceParamMethod<string>((context, id, folderId) =>
                    {
                        // The folder captured from the outer call is moved; the id argument passed
                        // to the lambda is not used.
                        FolderService.Instance.MoveToFolder(context, folder.GetType().FullName, ORMPrimaryKeyFieldAttribute.GetKeyOnObject(folder, true), folderId);
                    }),
                    "SYSTEM/KNOWLEDGE BASE")
                {
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder
                });
                #endregion
            }
            return ret.ToArray();
        }

        private void AddInternalLink(AbstractUserContext usercontext, object obj)
        {

            // The object comes from the InternalLink edit dialog, so the cast matches the type
            // given to that action.
            InternalLink eb = (InternalLink)obj;

            KnowledgeBaseService.Instance.AddInternalLink(usercontext, eb.EntityFolderID, eb.EntityName, eb.EntityDescription, eb.FolderID);
        }

        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }

        private void AddAlert(AbstractUserContext usercontext, object obj)
        {

            Alert eb = (Alert)obj;


            // HideFrom and HideUntil are passed through as entered, and KnowledgeBaseJob later
            // reads them back from the stored alert.
            KnowledgeBaseService.Instance.AddAlert(usercontext, eb.EntityFolderID, eb.EntityName, eb.EntityDescription, eb.HideFrom, eb.HideUntil);
        }

        private void AddLink(AbstractUserContext usercontext, object obj)
        {

            ExternalLink eb = (ExternalLink)obj;

            // A missing description is sent as an empty string rather than null.
            KnowledgeBaseService.Instance.AddLink(usercontext, eb.EntityFolderID, eb.EntityName, eb.Url, eb.EntityDescription == null ? string.Empty : eb.EntityDescription);
        }

        private void AddArticle(AbstractUserContext usercontext, string folderID, TitleAndDescription titleAndDescription)
        {
            KnowledgeBaseService.Instance.AddArticle(usercontext, folderID, titleAndDescription.Title, titleAndDescription.Description);
        }
        private void AddFAQ(AbstractUserContext usercontext, string folderID, TitleAndDescription titleAndDescription)
        {
            KnowledgeBaseService.Instance.AddFAQ(usercontext, folderID, titleAndDescription.Title, titleAndDescription.Description);
        }

        private void AddCategory(AbstractUserContext usercontext, string entityid, string answer)
        {
            // A null or empty name throws here even though the dialog already enforces a non-empty
            // value.
            if (string.IsNullOrEmpty(answer))
            {
                throw new ArgumentException("Folder/Category Name  cannot be Null or Empty");
            }
            // The new sub-folder gets a sequential GUID as its id, the typed name, this behavior's
            // full type name, and the current entity as parent.
            FolderService.Instance.CreateSubFolder(usercontext, SequentialGuid.NewGuid().ToString(), answer, GetType().FullName, entityid);
        }

        public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
        {
            // Only a folder that still holds entities is refused; every other entity can be
            // removed.
            if ((folderEntity is TorveNor.ServiceLayer.Services.Folder.Folder) && (((TorveNor.ServiceLayer.Services.Folder.Folder)folderEntity).AllFolderEntities.Length > 0))
            {
                return false;
            }

            return true;
        }

        public override ViewPageData[] GetViewPages(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            string silverlightPageName = "KnowledgeBasePage";

            // The page registration is looked up by name and page type inside a fixed
            // configuration folder on every call.
            _KnowledgeBasePageElement = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(
                new SystemUserContext(),
                "40f1522a-a028-47b9-a1d5-6e58c0a1ee35",
                silverlightPageName,
                null,
                ElementType.Page);

            // A missing registration is raised as an error instead of returning no pages.
            if (_KnowledgeBasePageElement == null)
            {
                throw new LoggedException(silverlightPageName + " was not found in system defaults folder.");
            }
            return new[]
                       {
                           new SilverlightPortalPage
                               {
                                   // One page is returned, available in Silverlight, HTML and the
                                   // combined display mode.
                                   ConfigurationStorageID = _KnowledgeBasePageElement.ComponentRegistrationId,
                                   ViewPageName = "Knowledge Base",
                                   DisplayType = new[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }
                               }
                       };
        }

        public override string GetDefaultPageName(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            return "Knowledge Base";
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                // The knowledge-base folder takes its permissions from its parent rather than
                // defining its own.
                return FolderPermissionBehavior.InheritPermissions;
            }
        }
    }

    /// <summary>
    /// Both fields are marked for persistence, so they are the only state the job keeps between
    /// runs.
    /// </summary>
    [Writable]
    class KnowledgeBaseJob : IScheduledItem
    {
        [WritableValue]
        private string knowledgeBaseItemID;

        [WritableValue]
        private string jobScheduleID;

        /// <summary>
        /// Leaves both ids null until the stored values are filled in.
        /// </summary>
        public KnowledgeBaseJob()
        {

        }

        public KnowledgeBaseJob(string knowledgeBaseItemId, string jobScheduleID)
        {
            knowledgeBaseItemID = knowledgeBaseItemId;
            this.jobScheduleID = jobScheduleID;
        }

        public string KnowledgeBaseItemId { get { return knowledgeBaseItemID; } }

        public string JobScheduleId { get { return jobScheduleID; } }

        public void RunScheduledItem()
        {
            ORM<Alert> alerts = new ORM<Alert>();
            // The alert is reloaded on each run, so edits to its hide window made since scheduling
            // take effect.
            Alert alert = alerts.Fetch(knowledgeBaseItemID, false, false);

            // The alert is hidden only when both bounds are set and it is currently shown; any
            // other case, including an already hidden alert, makes it visible. Example: a 09:00 to
            // 17:00 window hides the alert at 09:00 and shows it again at 17:00.
            if (alert.HideFrom != null && alert.HideUntil != null && alert.Hidden == false)
            {
                alert.Hidden = true;
            }
            else
            {
                alert.Hidden = false;
            }

            alerts.Store(alert);

            // Rescheduling runs only after the new Hidden state is stored.
            GetNextRunScheduleItem();
        }

        public string ShortTypeName
        {
            get { return "Knowledge Base Job"; }
        }

        public bool IsHidden
        {
            get
            {
                return true;
            }
        }

        public void GetNextRunScheduleItem()
        {
            ORM<Alert> alerts = new ORM<Alert>();
            ORM<JobSchedule> jobSchedules = new ORM<JobSchedule>();

            Alert alert = alerts.Fetch(knowledgeBaseItemID, false, false);

            // When HideUntil is still now or later, the job is re-armed for that exact time.
            // Example: a run at 09:00 with HideUntil 17:00 schedules the next run for 17:00, while
            // a run at 17:00:05 falls to the else branch.
            if (alert.HideUntil != null && alert.HideUntil >= DateUtilities.Now())
            {
                SpecifiedJobSchedule specifiedJobSchedule = new SpecifiedJobSchedule();
                specifiedJobSchedule.SpecifiedDate = (DateTime)alert.HideUntil;

                // This branch uses the schedule id and item id stored on the alert, not the job's
                // own fields.
                JobSchedule jobSchedule = jobSchedules.Fetch(alert.JobscheduleId, false, false);
                jobSchedule.Calendar = specifiedJobSchedule;
                jobSchedule.ScheduledItem = new KnowledgeBaseJob(alert.KnowledgeBaseItemID, alert.JobscheduleId);
                ScheduledJobService.Instance.Save(new SystemUserContext(), jobSchedule);

            }
            else
            {
                // With no future HideUntil, the job's own schedule is kept but made inactive, so
                // it stops firing.
                JobSchedule jobSchedule = jobSchedules.Fetch(jobScheduleID, false, false);
                jobSchedule.Active = false;
                ScheduledJobService.Instance.Save(new SystemUserContext(), jobSchedule);
            }
        }
    }
}
