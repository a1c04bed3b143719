/*
 * Defines how history folders behave: what they may contain, which actions they offer, which pages
 * they show and what they export. They cannot be root, default, recent or favorite folders, are
 * hidden from tree and browse views, always open in a new window and inherit permissions
 * exclusively. GetFolderActions builds the action list from the current account's effective
 * permissions, wiring the add-comment, add-document and add-link actions to private helpers that
 * call the comment and document services. GetViewPages appends a registered history page when its
 * registration exists and caches that lookup in HistoryPageExists, which GetDefaultPageName then
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.KnowledgeBase;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public class HistoryFolderBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// Id of the element registration behind the history page; GetViewPages looks it up and the
        /// added page opens it.
        /// </summary>
        private const string HISTORY_FOLDER_VIEW_PAGE_ID = "7418909a-0864-4f22-a8d0-c564baebe8d0";
        private const string HISTORY_FOLDER_VIEW_PAGE_NAME = "History Folder";
        /// <summary>
        /// Null until GetViewPages first runs on this instance, then holds whether the registration
        /// was found; nothing resets it, so later lookups reuse the first answer.
        /// </summary>
        private bool? HistoryPageExists;

        public override bool? CanBeRootFolder()
        {
            return false;
        }

        public override bool CanBeUnset()
        {
            return true;
        }

        public override bool? ShowInTreeView()
        {
            return false;
        }

        public override bool? ShowBrowseView()
        {
            return false;
        }

        public override bool CanBeRecent
        {
            get
            {
                return false;
            }
        }

        public override bool AlwaysOpenInNewWindow
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Can this type be added to a folder
        /// </summary>
        /// <param name="folderEntity"></param>
        /// <returns></returns>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Only these entity types can be added; any other value, including null, gives false.
            return folderEntity is Comment.Comment
                || folderEntity is Assignments.Assignment
                || folderEntity is Document.Document
                || folderEntity is ElementRegistration
                || folderEntity is ExternalLink
                || folderEntity is UnitTest
                || folderEntity is Folder;
        }

        /// <summary>
        /// Actions that this folder entity can perform
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="proposedActions"></param>
        /// <returns></returns>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> definedActions = new List<BaseActionType>();

            // get folder permissions, the following actions can only be performed if the user has the correct permissions on the folder
            var permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
            // Holding every permission alone unlocks Browse, Add and Open below.
            bool canDoEverything = FolderPermission.All == (permissions & FolderPermission.All);

            // Adding is refused while the deployment lock is on, even for users with every permission.
            bool canAdd = (canDoEverything || (FolderPermission.CanAdd == (permissions & FolderPermission.CanAdd))) && !Settings.GetSettings().DeploymentLockEnabled;
            bool canOpen = canDoEverything || (FolderPermission.CanOpen == (permissions & FolderPermission.CanOpen));

            // open documentation/history folder
            if (canDoEverything || FolderPermission.CanViewBrowsePage == (permissions & FolderPermission.CanViewBrowsePage))
            {
                // Offered only with CanViewBrowsePage or every permission; it navigates to this
                // folder's own id and is marked as the default grid action.
                definedActions.Add(new NavigateToFolderAction("Open Documentation/History Folder", "Goes to history of selected folder", null, folder.FolderID)
                {
                    RefreshScope = ActionRefreshScope.None,
                    IsDefaultGridAction = true,
                    AllowGroupActions = false
                });
            }

            // Every add action below depends on canAdd, so an active deployment lock hides all of
            // them, including the proposed assignment actions.
            if (canAdd)
            {
                // add comment
                definedActions.Add(new GetTitleAndDescriptionAction("Add Comment",
                    "Adds default comment", null,
                    new InvokeServiceParamMethod<TitleAndDescription>((
                        (AbstractUserContext usercontext, string folderid, TitleAndDescription commentInfo) =>
                        {
                            // The lambda ignores its folderid argument and adds the comment to the
                            // captured folder's id.
                            AddComment(usercontext, folder.FolderID, commentInfo);
                        })),
                    "Comment", null,
                    new TitleAndDescription(), TextType.HTML)
                {
                    // ActionAddsType marks this action as adding comments; the same property is
                    // used below to pick assignment actions out of proposedActions.
                    ActionAddsType = typeof(Comment.Comment),
                    EnsureTitleNotEmpty = true,
                    DisplayType = ActionDisplayType.Secondary,
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    OkActionName = "SAVE",
                    CancelActionName = null
                });

                // Assignment
                foreach (BaseActionType action in proposedActions)
                {
                    // Proposed assignment actions are kept only under canAdd, and the same objects
                    // are moved into the Assign Task category as secondary actions.
                    if (action.ActionAddsType == typeof(Assignment))
                    {
                        action.Category = "Assign Task";
                        action.DisplayType = ActionDisplayType.Secondary;                        
                        definedActions.Add(action);
                    }
                }

                // add document
                definedActions.Add(new GetTitleDescriptionAndFileAction("Add Document",
                    "Adds a document", null,
                    new InvokeServiceParamMethod<TitleDescriptionAndFile>((
                        (AbstractUserContext usercontext, string folderid, TitleDescriptionAndFile documentInfo) =>
                        {
                            // As with comments, the captured folder id is used in place of the
                            // folderid argument.
                            AddDocument(usercontext, folder.FolderID, documentInfo);
                        })),
                    "Add Document", "Document", null, TextType.HTML)
                {
                    // Title and description may be left empty, but a file is required.
                    EnsureTitleNotEmpty = false,
                    EnsureDescriptionNotEmpty = false,
                    EnsureFileNotEmpty = true,
                    ActionAddsType = typeof(Document.Document),
                    DisplayType = ActionDisplayType.Secondary,
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    OkActionName = "ADD DOCUMENT",
                    CancelActionName = null
                });

                // Add External Link
                definedActions.Add(new EditObjectAction(typeof(ExternalLink), "Add External Link",
                    "Adds an External Link", "Add External Link",
                    new ExternalLink(folder.FolderID),
                    null,
                    (new SetValueDelegate(AddLink)))
                {
                    // Editing starts from a new ExternalLink built with this folder's id; AddLink
                    // is the delegate that receives the result.
                    DisplayType = ActionDisplayType.Secondary,
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    OkActionName = "ADD EXTERNAL LINK",
                    CancelActionName = null
                });                
            }

            // Whatever the permissions, proposed Manage actions are kept unless their name
            // contains delete in any letter case; for example Rename Folder stays and Delete
            // Folder is dropped.
            definedActions.AddRange(proposedActions.Where(a => a.Category == "Manage" && !a.Name.ToLower().Contains("delete")));

            return definedActions.ToArray();
        }

        protected override string GetDefaultCacheConfigurationName() {
            return Constants.DEFAULT_ORM_TIME_CACHE_CONFIG;
        }

        /// <summary>
        /// Gets the name of the default page
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public override string GetDefaultPageName(Folder folder)
        {
            // HistoryPageExists is filled only by GetViewPages, so before that first call this
            // falls back to the base page name even when the registration exists.
            if (HistoryPageExists.HasValue && HistoryPageExists.Value) {
                return HISTORY_FOLDER_VIEW_PAGE_NAME;
            }
            else {
                return base.GetDefaultPageName(folder);
            }
        }
        
        /// <summary>
        /// Gets the portal pages
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> list = new List<ViewPageData>();
            // Base pages come first and the history page, when present, is appended last; a null
            // base result yields just the history page or an empty array.
            ViewPageData[] tempPages = base.GetViewPages(folder);
            if (tempPages != null)
            {
                list.AddRange(tempPages);
            }
            if (!HistoryPageExists.HasValue) {
                // we only want to check to make sure history page exists pretty infrequently, and can access the registered page faster this way... 
                ElementRegistration _historyPageRegistration = ConfigurationStorageService.GetInternal(new SystemUserContext(), HISTORY_FOLDER_VIEW_PAGE_ID, false);
                // A missing registration is cached as false, so later calls skip both the lookup
                // and the page.
                HistoryPageExists = _historyPageRegistration != null;
            }
            if (HistoryPageExists.Value)
            {
                // Offered for three display types, unlike the ViewPageData default of Silverlight
                // alone.
                list.Add(new SilverlightPortalPage() {
                    ConfigurationStorageID = HISTORY_FOLDER_VIEW_PAGE_ID,
                    ViewPageName = HISTORY_FOLDER_VIEW_PAGE_NAME,
                    DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight}
                });
                
            }
            return list.ToArray();
        }

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissionsExclusive;
            }
        }
        
        public override bool IsExportable(Folder f) {
            // Depends only on the designer setting; the folder argument is not consulted.
            return ModuleSettingsAccessor<DesignerSettings>.GetSettings().ExportHistoryFolder;
        }

        public override bool CanBeDefaultFolder
        {
            get
            {
                return false;
            }
        }
        // cannot be favorited
        public override bool CanBeFavorites
        {
            get
            {
                return false;
            }
        }

        private void AddLink(AbstractUserContext usercontext, object obj)
        {
            // The cast throws for anything but an ExternalLink; a null description is passed on as
            // an empty string.
            ExternalLink link = (ExternalLink)obj;
            CommentService.Instance.AddLink(usercontext, link.EntityFolderID, link.EntityName, link.Url, link.EntityDescription??string.Empty);
        }

        private void AddDocument(AbstractUserContext usercontext, string folderid, TitleDescriptionAndFile documentInfo)
        {
            // Checks run in the order folder id, user context, info, so when several are null the
            // exception names folderid.
            if (folderid == null)
            {
                throw new ArgumentNullException("folderid");
            }

            if (usercontext == null)
            {
                throw new ArgumentNullException("usercontext");
            }

            if (documentInfo == null)
            {
                throw new ArgumentNullException("documentInfo");
            }

            DocumentService.Instance.AddDocument(usercontext, folderid, documentInfo);
        }

        private void AddComment(AbstractUserContext usercontext, string folderid, TitleAndDescription commentInfo)
        {
            // Same checks, in the same order, as AddDocument.
            if (folderid == null)
            {
                throw new ArgumentNullException("folderid");
            }

            if (usercontext == null)
            {
                throw new ArgumentNullException("usercontext");
            }

            if (commentInfo == null)
            {
                throw new ArgumentNullException("commentInfo");
            }

            // Only title and description are copied, and every comment created here has
            // DoNotIndexContent set.
            CommentService.Instance.AddComment(usercontext, folderid, new Comment.Comment
            {
                CommentName = commentInfo.Title,
                DoNotIndexContent = true,
                CommentDescription = commentInfo.Description
            });
        }

        // used when exporting to add/remove specific entities...
        public override IORMEntity[] ProcessExportEntities(string folderId, IORMEntity[] entities)
        {
            // Builds a filtered copy in input order; each entity is kept or dropped by its type
            // and the designer export settings.
            List<IORMEntity> processed = new List<IORMEntity>();
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            foreach(IORMEntity entity in entities) {
                if (entity is Document.Document) {
                    var doc = entity as Document.Document;
                    // A document named exactly Preview Image is exported whatever the settings
                    // say.
                    if (doc.DocumentName == "Preview Image") {
                        processed.Add(entity);
                    } else if (!settings.ExportBackups && doc.Hidden && doc.DocumentName.Contains("Backup")) {
                        // skip
                    } else {
                        // Hidden backup documents reach this branch when ExportBackups is on, so
                        // they also need ExportDocuments; with ExportBackups true and
                        // ExportDocuments false, a hidden document named Backup 1 is dropped here.
                        if (settings.ExportDocuments) {
                            processed.Add(entity);
                        }
                    }
                } else if (entity is Comment.Comment) {
                    // Comments and assignments each follow their own export setting.
                    if (settings.ExportComments) {
                        processed.Add(entity);
                    }
                } else if (entity is Assignments.Assignment) {
                    if (settings.ExportAssigments) {
                        processed.Add(entity);
                    }
                } else if (entity is ConfigurationStorage.ElementRegistration) {
                    // Element registrations follow ExportBackups rather than a setting of their
                    // own.
                    if (settings.ExportBackups) {
                        processed.Add(entity);
                    }
                } else {
                    // Any entity type not tested above is kept unconditionally.
                    processed.Add(entity);
                }
            }
            return processed.ToArray();
        }

        public override DataPair[] GetAdditionalFolderViewData(Folder f)
        {
            List<DataPair> fields = new List<DataPair>();
            DynamicORM orm = new DynamicORM();
            // Registrations whose history_folder_id is this folder; only the first match is
            // reported, and with none these fields are left out.
            ElementRegistration[] regs = new ORM<ElementRegistration>().Fetch(new FieldWhereCondition(
                "history_folder_id", QueryMatchType.Equals, f.FolderID
            ));
            if (regs != null && regs.Length > 0) {
                fields.Add(new DataPair("EntityName", regs[0].EntityName));
                fields.Add(new DataPair("EntityType", regs[0].GetEntityShortName()));
                fields.Add(new DataPair("ModifiedOn", regs[0].ModifiedDate));
                fields.Add(new DataPair("ModifiedBy", regs[0].ModifiedBy));
                // BehaviorType is shown by the behavior's Name when it resolves to an
                // IFlowBehavior, otherwise as the stored string; an empty value adds no field.
                if (!string.IsNullOrEmpty(regs[0].BehaviorType)) {
                    IFlowBehavior behavior = regs[0].GetBehaviorType() as IFlowBehavior;
                    if (behavior != null) {
                        fields.Add(new DataPair("BehaviorType", behavior.Name));
                    } else {
                        fields.Add(new DataPair("BehaviorType", regs[0].BehaviorType));
                    }
                }
            }

            // add backups
            ElementRegistration[] backups = new ORM<ElementRegistration>().Fetch(new FieldWhereCondition(
                "entity_folder_id", QueryMatchType.Equals, f.FolderID
            ));
            // Counts registrations whose entity_folder_id is this folder; this pair is added even
            // when no owning registration was found.
            fields.Add(new DataPair("BackupCount", backups.Length));
            return fields.ToArray();
        }
    }
}
