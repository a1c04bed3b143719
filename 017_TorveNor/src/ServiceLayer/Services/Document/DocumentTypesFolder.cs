using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Document
{
    /// <summary>
    /// System folder of the document types; it offers creating a document type.
    /// </summary>
    public class DocumentTypesFolder : SystemFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0])
            {
                new AddEntityAction(typeof(DocumentType), "Create Document Type", "Creates Document Type", "Document Type")
                { DisplayType = ActionDisplayType.Primary }
            }.ToArray();
        }
    }
}
