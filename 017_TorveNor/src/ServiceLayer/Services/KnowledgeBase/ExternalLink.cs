/*
 * Defines a knowledge base item that stores a URL, persisted through the ORM under
 * "external_link". The property attributes group Name, URL and Description under one heading, in
 * that order. GetActions builds the actions from the caller's effective folder permissions.
 * GetValidationIssues checks the URL's format.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{    
    [DataContract]
    [ORMEntity("external_link", OldName = "entity_external_link")]
    [Exportable]
    [Writable]
    public class ExternalLink : KnowledgeBaseItem, IValidationSource
    {
        public ExternalLink()
        {
        }

        public ExternalLink(string folderID)
        {
            // Only the folder is set; the name and URL keep their defaults until edited.
            this.EntityFolderID = folderID;
        }

        [ORMField]
        [WritableValue]
        string url = "http://";

        [PropertyClassification(new[] { "External Link Information" }, "Name", 0)]
        [RequiredProperty("Name is required")]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }

        [PropertyClassification(new[] { "External Link Information" }, "Description", 2)]
        [RichTextInputEditor()]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }

        [DataMember]
        [PropertyClassification(new[] { "External Link Information" }, "URL", 1)]
        [RequiredProperty("URL is required")]
        public string Url
        {
            get
            {
                return this.url;
            }
            set
            {
                this.url = value;
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var list = new List<BaseActionType>();

            // Permissions are read with a system context but for the calling user's account. Each
            // check uses bitwise AND and compares with the flag, so all bits of that flag must be
            // granted.
            var permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);

            if ((permissions & FolderPermission.CanEdit) == FolderPermission.CanEdit)
            {
                list.Add(new EditEntityAction(typeof(ExternalLink), "Edit External Link", "Edits the External Link"));
            }
            
            // Open URL is always added, whatever the permissions, and captures the URL value at
            // the time the list is built.
            list.Add(new OpenUrlAction("Open URL", "Opens the Url Link", this.url) { AllowGroupActions = false });

            if ((permissions & FolderPermission.CanDelete) == FolderPermission.CanDelete)
            {
                list.Add(new YesNoAction("Delete", "Deletes ExternalLink", "Manage", this.DeleteExternalLink, "Delete ExternalLink", "Are you sure you want to delete this External Link?") { RefreshScope = ActionRefreshScope.OwningFolder });
            }

            // Moving requires CanDelete, not CanEdit. The lambda ignores its id argument and moves
            // this item's KnowledgeBaseItemID, passing the path string as the last argument.
            if ((permissions & FolderPermission.CanDelete) == FolderPermission.CanDelete)
            {
                list.Add(new SelectFolderAction(
                    "Move To",
                    "Moves to a folder",
                    "Manage",
                    (context, id, folderId) => FolderService.Instance.MoveToFolder(context, typeof(ExternalLink).FullName, this.KnowledgeBaseItemID, folderId),
                    "SYSTEM/KNOWLEDGE BASE") { RefreshScope = ActionRefreshScope.OwningFolder });
            }

            return list.ToArray();
        }

        private void DeleteExternalLink(AbstractUserContext usercontext, string entityid)
        {
            // Deletes by the entityid passed to the callback, not by this instance's own ID.
            var orm = new ORM<ExternalLink>();
            orm.Delete(entityid);
        }

        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            // An empty or null URL is left to the required-property check; only a non-empty value
            // must start with http, https or ftp followed by a dotted host. The pattern is
            // anchored at the start, so the text must begin with the URL scheme.
            if (!string.IsNullOrEmpty(this.Url) && !Regex.IsMatch(this.Url, @"^(http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?"))
            {
                issues.Add(new ValidationIssue(this, "Url is not valid!", "Url is not valid!", BreakLevel.Fatal, "Url"));
            }

            // Returns an empty array when the URL is empty or matches.
            return issues.ToArray();
        }
    }
}
