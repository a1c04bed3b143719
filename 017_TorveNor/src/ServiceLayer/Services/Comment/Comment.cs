/*
 * Defines a comment entity held in a folder, stored through the ORM and written by the
 * configuration-storage attributes. Callers who can edit or administrate the folder get an edit
 * action, except on audit comments. Running that action stores this comment and hands the
 * submitted title and description to CommentService as a new comment. Deleting a comment first
 * stores a hidden, administrator-only audit comment in the same folder recording who deleted it
 * and its description. IsExportable always returns false, and NeverExport falls back to
 * DoNotIndexContent for rows that have no stored value.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace TorveNor.ServiceLayer.Services.Comment
{
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity("entity_comment", OldName = "comment")]
    public class Comment : AbstractFolderEntity, IDoNotIndexEntity, IConditionalExportable
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string commentId;

        /// <summary>
        /// Read and written through EnumFieldConverter.
        /// </summary>
        [ORMField(typeof(EnumFieldConverter))]
        [WritableValue]
        private CommentType commentType;

        [WritableValue]
        [ORMField]
        private bool _doNotIndexContent;

        /// <summary>
        /// Nullable so a row with no stored value can be told apart from an explicit false; see
        /// NeverExport.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool? neverExport;

        public Comment() : base() { }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public string CommentId
        {
            get
            {
                return (commentId);
            }
            set
            {
                commentId = value;
            }
        }

        /// <summary>
        /// Alias for EntityName, so setting either one changes the same value.
        /// </summary>
        [ExcludeInDescription]
        [DataMember]
        [PropertyClassification(new string[] { "Comment Information" }, "Comment Name", 0)]
        public string CommentName
        {
            get
            {
                return EntityName;
            }
            set
            {
                this.EntityName = value;
            }
        }

        /// <summary>
        /// Alias for EntityDescription; BeforeDelete copies its body HTML into the audit text.
        /// </summary>
        [ExcludeInDescription]
        [DataMember]
        [PropertyClassification(new string[] { "Comment Information" }, "Comment Description", 1)]
        public string CommentDescription
        {
            get
            {
                return EntityDescription;
            }
            set
            {
                this.EntityDescription = value;
            }
        }

        /// <summary>
        /// This is here just to make it invisible to the ApplicationDesigner
        /// </summary>
        [PropertyHidden]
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

        /// <summary>
        /// This is here just to make it invisible to the ApplicationDesigner
        /// </summary>
        [PropertyHidden]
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
        [PropertyHidden]
        public CommentType Type
        {
            // Using the crazy auto accessors here causes some Data Context issues.
            get
            {
                return commentType ;
            }
            set
            {
                commentType = value;
            }
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public bool DoNotIndexContent
        {
            // Using the crazy auto accessors here causes some Data Context issues.
            get
            {
                return this._doNotIndexContent;
            }
            set
            {
                this._doNotIndexContent = value;
            }
        }


        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public bool NeverExport
        {
            get
            {
                // For example, a row with no stored value and DoNotIndexContent true reads as
                // true. Once a value is set it wins, so setting false overrides DoNotIndexContent.
                if (neverExport == null)
                {
                    // Previously exported comments.
                    return DoNotIndexContent;
                }

                return neverExport.Value;
            }
            set
            {
                neverExport = value;
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // With no folder, permissions stay None and no action is offered.
            FolderPermission permissions = FolderPermission.None;
            List<BaseActionType> actions = new List<BaseActionType>();

            if(EntityFolderID != null)
            {
                // Looked up for the calling user's account, with a system context doing the
                // lookup, so userContext must not be null here.
                permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);
            }

            // Either flag alone is enough; for example, CanEdit without CanAdministrate still gets
            // the action.
            if ((permissions & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate
            || (permissions & FolderPermission.CanEdit) == FolderPermission.CanEdit)
            {
                // Audit comments, including those BeforeDelete creates, are never offered for
                // editing.
                if (Type != CommentType.Audit)
                {
                        // When run, the action calls _AddAuditComment with the entity id and the
                        // edited title and description.
                        actions.Add(new GetTitleAndDescriptionAction("Edit Comment", "Edits Comment", _AddAuditComment, "Edit Comment", "Comment Name", new TitleAndDescription(CommentName, CommentDescription), TextType.HTML)
                        {
                            AllowGroupActions = false,
                            OkActionName = "SAVE",
                            CancelActionName = null,
                        });
                }
            }

            return actions.ToArray();

        }



        private void _AddAuditComment(AbstractUserContext userContext, string entityId, TitleAndDescription Info)
        {
            if (entityId == null)
            {
                throw new ArgumentNullException("entityId");
            }
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (Info == null)
            {
                throw new ArgumentNullException("Info");
            }

            string oldCommentTitle = Info.Title;
            string oldCommentText = Info.Description;

            ORM<Comment> orm = new ORM<Comment>();
            // Stores this comment as it currently is; the values from Info go only into the new
            // comment built below.
            orm.Store(this);

            Comment newComment = new Comment();
            newComment.CommentName = oldCommentTitle;
            newComment.CommentDescription = oldCommentText;
            // The new comment carries only a name and description and is passed with entityId to
            // CommentService.AddAuditComment.
            CommentService.Instance.AddAuditComment(userContext, entityId, newComment);
        }

        /// <summary>
        /// Just before a comment is deleted, we need to make an entry in the audit trail
        /// </summary>
        public override void BeforeDelete()
        {
            // The audit entry is stored before base.BeforeDelete runs.
            ORM<Comment> orm = new ORM<Comment>();
            Comment auditAddition = new Comment();
            auditAddition.DoNotIndexContent = true;
            auditAddition.EntityName = $"** AUDIT ** {EntityName}";
            StringBuilder commentTextBuilder = new StringBuilder();

            commentTextBuilder.AppendLine("<html><body>");
            commentTextBuilder.Append("<p><span>*****</span></p>");
            // Needs a current user context; the deleting account's name and the current time are
            // written into the text.
            commentTextBuilder.Append($"<p><span> Comment Deleted By : {UserContextHolder.GetCurrent().GetAccount().EntityName} On: {DateUtilities.Now()} </span></p>");
            commentTextBuilder.Append("<p><span>Original Comment Below.</span></p>");
            // CommentDescription goes through StringUtils.GetBodyInnerHtml before it is placed
            // inside this text's own body tags.
            commentTextBuilder.Append($"<p><span>Name : {auditAddition.EntityName}</span></p><p><span> Description : </span></p> {StringUtils.GetBodyInnerHtml(CommentDescription)}");
            commentTextBuilder.Append("<p><span>*****</span></p>");
            commentTextBuilder.Append("</body></html>");

            auditAddition.CommentDescription = commentTextBuilder.ToString();
            // The Audit type keeps this entry out of the edit action in GetActions; it is also
            // hidden, administrator-only and not indexed.
            auditAddition.Type = CommentType.Audit;
            auditAddition.AdministratorViewOnly = true;
            auditAddition.Hidden = true;
            // Placed in the same folder as the deleted comment, so that folder's permissions apply
            // to it.
            auditAddition.EntityFolderID = EntityFolderID;
            orm.Store(auditAddition);

            base.BeforeDelete();
        }

        public bool IsExportable()
        {
            // Always false, whatever NeverExport holds.
            return false;
        }
    }
}
