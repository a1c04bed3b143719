/*
 * Drives an assignment that lets a user install or reject an imported entity held as raw bytes.
 * GetAssignmentActions stores the assignment in a field that CompleteImport, IgnoreImport,
 * CloseAssignment and CreatedByAccountID all read later, so it must run before any returned action
 * is invoked. For a current assignment it offers install, ignore and go-to-folder actions, plus a
 * preview comparison when both preview files are set. Installing imports the bytes into
 * ParentFolderId and notifies the assignment's creator; ignoring only notifies. Both paths then
 * close the assignment by saving it as completed and hidden and raising a startup-dialog refresh
 * event.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    [Writable]
    public class ImportAssignmentHandler : IAssignmentHandler
    {
        public const string IMPORT_ASSIGNMENT_SHORT_NAME = "Import Assignment";
        /// <summary>
        /// Not marked WritableValue and only assigned in GetAssignmentActions, so it stays null on
        /// a fresh instance until that method runs.
        /// </summary>
        Assignment assignment;

        [WritableValue]
        string entityName;

        [WritableValue]
        public byte[] ImportData { get; private set; }

        [WritableValue]
        public string ParentFolderId { get; private set; }

        [WritableValue]
        public string EntityId { get; private set; }

        [WritableValue]
        public FileData CurrentPreviewFile { get; set; }

        [WritableValue]
        public FileData NewPreviewFile { get; set; }

        string CreatedByAccountID
        {
            get
            {
                // Looks up the account by the assignment's CreatedBy email under the current user
                // context; the fallback gives an empty string only when the found account's
                // AccountID is null.
                return AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), this.assignment.CreatedBy).AccountID ?? string.Empty;
            }
        }

        public ImportAssignmentHandler() { }
        /// <summary>
        /// The folder given here is only a preference; GetAssignmentActions may replace it with the
        /// assignment's own folder.
        /// </summary>
        public ImportAssignmentHandler(string entityId, byte[] importData, string parentFolderId, string entityName)
        {
            this.EntityId = entityId;
            this.ImportData = importData;
            this.ParentFolderId = parentFolderId;
            this.entityName = entityName;
        }

        public BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment)
        {
            this.assignment = assignment;

            if (assignment.IsCurrent)
            {
                // A null or no-longer-existing folder is replaced with the assignment's entity
                // folder, and the replacement is stored, so both the navigate action and a later
                // CompleteImport use it.
                if (this.ParentFolderId == null || !FolderService.Instance.Exists(userContext, this.ParentFolderId))
                {
                    this.ParentFolderId = assignment.EntityFolderID;
                }

                // Order sets the display sequence 1 to 3; only the install action asks for the
                // owning folder to be refreshed.
                var actions = new List<BaseActionType>()
                { 
                    new DisplayMethodReturnAction($"Install Updated {this.entityName}", $"Import {this.entityName}", this.CompleteImport) { Order = 1, RefreshScope = ActionRefreshScope.OwningFolder },
                    new SimpleAction($"Do Not Install Updated {this.entityName}", $"Ignore importing {this.entityName}", this.IgnoreImport) { Order = 2 },
                    new NavigateToFolderAction("Go To Folder For Import", "Open a folder for importing", string.Empty, this.ParentFolderId) { Order = 3 }
                };


                // Comparison needs both sides; if either preview is missing, the list holds just
                // the three base actions.
                if (CurrentPreviewFile != null && NewPreviewFile != null)
                {
                    actions.Add(new ViewTwoFilesAction("Compare Preview",
                        $"Compares preview of existing entity and the one to be imported",
                        "",
                        CurrentPreviewFile, NewPreviewFile,
                        $"Existing '{this.entityName}'", $"New '{this.entityName}'"));
                }

                return actions.ToArray();
            }
            else
            {
                // Assignments that are no longer current get an empty action list, so they cannot
                // be installed or ignored again.
                return new BaseActionType[] { };
            }
        }

        string CompleteImport(AbstractUserContext usercontext, string entityid)
        {
            var importFile = new FileData("tempImportFile", ImportData);

            var newImportOptions = ImportOptions.ImportInCurrentFolderIfParentMissing;

            // The import is attempted even when the folder holding the assignment is missing from
            // the target location, because of the option above.
            var importResult = ImportExportService.Instance.Import(usercontext, new[] { importFile }, this.ParentFolderId, newImportOptions);
            // On NotNecessary the method returns early, sending no notification and leaving the
            // assignment open.
            if (importResult.Result == ImportResults.NotNecessary)
            {
                return "Import not needed";
            }

            var orm = new ORM<EntityHeaderData>();
            // The imported entity's header is fetched to find the folder it landed in; without a
            // header or folder ID the success notification is skipped, but the assignment is still
            // closed.
            var header = orm.Fetch(importResult.EntityId, false, false);

            if(header !=null && header.FolderID != null)
            {
                // The folder is read with the ambient current context, not the usercontext
                // argument passed to this callback.
                var folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), header.FolderID);
                var notification = new NotificationMessage("Import", $"'{this.entityName}' has been updated successfully in folder: {folder.FullPath}");

                ClientEventsService.SendEvent(CreatedByAccountID, Constants.UI_NOTIFICATION_QUEUE_NAME, notification);
            }

            this.CloseAssignment(usercontext);

            return $"'{this.entityName}' has been updated";
        }

        /// <summary>
        /// Unlike CompleteImport, this always closes the assignment and returns nothing to show the
        /// user.
        /// </summary>
        void IgnoreImport(AbstractUserContext usercontext, string entityid)
        {
            var notification = new NotificationMessage("Import Rejected", $"Importing of '{this.entityName}' was rejected");

            ClientEventsService.SendEvent(CreatedByAccountID, Constants.UI_NOTIFICATION_QUEUE_NAME, notification);

            this.CloseAssignment(usercontext);
        }

        void CloseAssignment(AbstractUserContext usercontext)
        {
            // Mark as completed
            this.assignment.Completed = true;
            // Both flags are set before saving, so one Save persists the completed and hidden
            // state together.
            this.assignment.Hidden = true;

            AssignmentService.Instance.Save(usercontext, this.assignment);

            // Make StartupDialog refresh its data
            ClientEventsService.SendEvent("RefreshStartupDialogEventID", new RefreshStartupDialogEvent());
        }

        /// <summary>
        /// Returns the same constant for any assignment passed in.
        /// </summary>
        public string GetEntityShortName(Assignment assignment)
        {
            return ImportAssignmentHandler.IMPORT_ASSIGNMENT_SHORT_NAME;
        }
    }
}
