using System;
using Decisions.FlowSets;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.RuleSet
{
    /// <summary>
    /// Backs the "Create [set type]" form of a flow set folder: the user names the new set, and
    /// AddFolderFromData makes it as a flow set folder under the folder the form was opened on.
    /// </summary>
    [ValidationRules]
    public class AddFlowSetFolderData
    {
        private string inFolderId;
        private string flowSetTypeName;

        public AddFlowSetFolderData(string inFolderId, string flowSetTypeName)
        {
            this.inFolderId = inFolderId;
            this.flowSetTypeName = flowSetTypeName;
        }

        [PropertyClassification(0, "Name", new string[] { "Create" })]
        [EmptyStringRule]
        public string Name { get; set; }

        [PropertyHidden]
        public string FlowSetTypeName
        {
            get { return flowSetTypeName; }
        }

        public void AddFolderFromData()
        {
            if (string.IsNullOrWhiteSpace(Name))
                throw new ArgumentNullException("Name");

            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            string newFolderId = FolderService.Instance.CreateSubFolder(userContext, Guid.NewGuid().ToString(), Name, typeof(FlowSetFolderBehavior).FullName, inFolderId);

            // The set's element parameters live in its folder's extension data, which the set's
            // behavior reads; a new set starts with none.
            Folder folder = FolderService.Instance.GetByID(userContext, newFolderId);
            folder.ExtensionData = new FlowSetFolderData();
            FolderService.Instance.Save(userContext, folder);

            // The action does not refresh the view, so clients hear of the new folder here.
            ClientEventsService.SendEvent(userContext.GetAccount().AccountID, FolderMessage.FolderChangeEventId, new FolderAddedMessage()
            {
                FolderId = newFolderId,
                ParentFolderId = inFolderId,
                TreeStructureImpact = true
            });
        }
    }
}
