/*
 * Adds CSS-specific state and actions to Document entities. It persists two flags, IsDefault and
 * MarkAsTileCSS, and rebuilds the action list from the base one. The list gains toggles for both
 * flags, and the base "Update" and "Rename" actions are replaced with versions that call
 * CssService. Lifecycle hooks keep the CSS file in step with the entity: deleting removes it,
 * while undeleting or finishing an import writes it again.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.StyleSheet
{
    [ExtensionForType(typeof(Document.Document))]
    public class CssDocumentExtention : AbstractEntityExtensionData, IImportable
    {
        /// <summary>
        /// Stored by the ORM; the default/undefault action built in GetEntityActions passes the
        /// opposite of this value to MakeDocumentDefault.
        /// </summary>
        [ORMField]
        public bool IsDefault
        {
            get;
            set;
        }
        /// <summary>
        /// Stored by the ORM; it decides whether the tile action offers marking or unmarking.
        /// </summary>
        [ORMField]
        public bool MarkAsTileCSS
        {
            get;
            set;
        }
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public override BaseActionType[] GetEntityActions(BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Copies the base actions into a mutable list so CSS actions can be appended and some
            // base ones swapped out.
            List<BaseActionType> currentActions = new List<BaseActionType>(base.GetEntityActions(proposedActions, types));
            // Built here but added only at the end of the list, after Rename.
            BaseActionType unIsDefaultBehavior;
            if (this.IsDefault )
            {
                unIsDefaultBehavior = new ConfirmAction("UnSet Default Css Document", string.Empty,
                        new InvokeServiceMethod((user, entityId) =>
                                    CssService.Instance.MakeDocumentDefault(user, entityId, false)), "UnSet Default Css Document", "UnSet Default Css Document");
            }
            else{
                unIsDefaultBehavior = new ConfirmAction("Set Default Css Document", string.Empty,
                        new InvokeServiceMethod((user, entityId) =>
                                    CssService.Instance.MakeDocumentDefault(user, entityId, true)), "Set Default Css Document", "Set Default Css Document");
            }
            // The tile action always offers the opposite of the current state. When the flag is
            // false it calls MarkAsTileCSS with true, otherwise with false.
            if (!MarkAsTileCSS)
            {
                currentActions.Add(new ConfirmAction("Mark As Tile CSS", string.Empty,
                        new InvokeServiceMethod((user, entityId) =>
                                    CssService.Instance.MarkAsTileCSS(user, entityId, true)), "Mark as Tile CSS", "Are you sure you want to mark this document as tile CSS?"));
            }
            else
            {
                currentActions.Add(new ConfirmAction("UnMark As Tile CSS", string.Empty,
                        new InvokeServiceMethod((user, entityId) =>
                                    CssService.Instance.MarkAsTileCSS(user, entityId, false)), "Remove as Tile CSS", "Are you sure you want to remove this document as tile CSS?"));
            }
            // Removes the first base action named "Update", if any, so the file-upload action
            // below takes its place.
            BaseActionType update = currentActions.FirstOrDefault(s => s.Name == "Update");
            if (update != null)
            {
                currentActions.Remove(update);
            }
            // Uploads go to UpdateDocument. Empty files are rejected, and AllowGroupActions is
            // false, so it cannot be run on several entities at once.
            currentActions.Add(new GetFileAction("Update Document", "Updates the document file", null,
                    new InvokeServiceParamMethod<FileData>(UpdateDocument), null, "Upload Document Version", "Pick file to upload", true)
            {
                EnsureFileNotEmpty = true,
                AllowGroupActions = false,
                DisplayType = ActionDisplayType.Primary
                ,
                OkActionName = "UPDATE DOCUMENT",
                CancelActionName = null
            }); 
            
            BaseActionType rename = currentActions.FirstOrDefault(s => s.Name == "Rename");
            string currentDocumentName = string.Empty;
            if (rename != null)
            {
                // Carries the base Rename's current answer into the new prompt. If that action is
                // not a GetStringAction, `as` yields null. If there is no Rename at all, the
                // prefill stays an empty string.
                currentDocumentName = (rename as GetStringAction)?.CurrentAnswer;
                currentActions.Remove(rename);
            }
            currentActions.Add( new GetStringAction("Rename", "To rename document", "Update", new InvokeServiceParamMethod<string>(RenameDocument), "Rename Document", "Name", currentDocumentName, GetTextType.RequiredText)
                {
                    RefreshScope = ActionRefreshScope.Self
                    , OkActionName = "RENAME DOCUMENT"
                    , CancelActionName = null
                });
            
            currentActions.Add(unIsDefaultBehavior);


            return currentActions.ToArray();
        }

        /// <summary>
        /// Handler for the upload action. The action framework supplies the entity id, and the
        /// handler passes it straight to CssService.
        /// </summary>
        private static void UpdateDocument(AbstractUserContext user, string id, FileData fileData)
        {
            CssService.Instance.UpdateCssDocument(user, id, fileData);
        }

        private static void RenameDocument(AbstractUserContext user, string id, string newDocumentName)
        {
            CssService.Instance.RenameCssDocument(user, id, newDocumentName);
        }

        public override void AfterDelete()
        {            
            // Removes the CSS file using the current user's context before the base delete logic
            // runs.
            CssService.Instance.DeleteFile(UserContextHolder.GetCurrent(), this.EntityId);
            base.AfterDelete();
        }
        public override void AfterUndelete()
        {
            // Rewrites the CSS file from the restored Document, passing both boolean options as
            // true.
            CssService.WriteFile(this.GetEntity<Document.Document>(), true, true);
            base.AfterUndelete();
        }
        public void ImportEntityCompleted()
        {
            // Once an import completes, writes the CSS file the same way an undelete does.
            CssService.WriteFile(this.GetEntity<Document.Document>(), true, true);
        }



        /// <summary>
        /// No checks are made before import.
        /// </summary>
        public void CheckBeforeImport()
        {
        }
   
    }
}
