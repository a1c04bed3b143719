using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;

namespace TorveNor.Design
{
    /// <summary>
    /// Dialog action that stores a step of an open flow session as a reusable snippet in the
    /// toolbox.
    /// </summary>
    [DataContract]
    public sealed class CreateStepTemplateAction : EditObjectAction
    {
        string flowSessionId;
        string stepId;

        public CreateStepTemplateAction(string flowSessionId, string stepId)
            : base("Save as Template", "", "", "Save Step as Template")
        {
            this.flowSessionId = flowSessionId;
            this.stepId = stepId;
            this.OkActionName = "SAVE TEMPLATE";
            // Null cancel name leaves the dialog with only the save action.
            this.CancelActionName = null;
        }

        protected override object GetValue(AbstractUserContext userContext)
        {
            return new CreateStepTemplateActionObject();
        }

        /// <summary>
        /// The category path is created under the components folder, the root of the toolbox, if
        /// needed, e.g. ["Templates","Inputs"] gives "Templates/Inputs".
        /// </summary>
        protected override void SetValue(AbstractUserContext userContext, object value)
        {
            var editInfo = value as CreateStepTemplateActionObject;
            if (editInfo == null)
            {
                return;
            }

            string newTemplateFolderId = FolderService.CreateSubPath(userContext, "COMPONENTS FOLDER", string.Join("/", editInfo.FolderPath));
            FlowEditService.Instance.CreateFlowStepTemplate(userContext, flowSessionId, stepId, newTemplateFolderId, editInfo.TemplateName);
        }

        [ValidationRules]
        internal class CreateStepTemplateActionObject
        {
            [DataMember, EmptyStringRule(BreakLevel.Fatal), PropertyClassification(10, "Template Name", "Settings")]
            public string TemplateName { get; set; }

            [ArrayEmptyRule(BreakLevel.Fatal), PropertyClassification(20, "Toolbox Category", "Settings")]
            public string[] FolderPath { get; set; } = new[] { "Templates" };
        }
    }
}
