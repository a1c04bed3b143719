/*
 * Marks a text merge as a description generator, as the text merge counterpart of
 * GenerateDescriptionFlowBehavior. It derives from DefaultTextMergeWithFixedInputDataBehavior, and
 * DescriptionGenerationHelper runs it as an HTML merge with one input named "Entity". It adds the
 * same designer action for editing the registration's DescriptionGeneratorExtensionData.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Text;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.EntityActions
{
    public class GenerateDescriptionTextMergeBehavior : DefaultTextMergeWithFixedInputDataBehavior
    {
        /// <summary>
        /// Creates and stores default settings when the registration has none, before offering the
        /// edit action, so the form edits an object that is already persisted.
        /// </summary>
        public override BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, AbstractTextMerge textMerge)
        {

            if (elementRegistration.ExtensionData == null)
            {
                elementRegistration.ExtensionData = new DescriptionGeneratorExtensionData();
                elementRegistration.SetDirty();
                new DynamicORM().Store(elementRegistration);
            }

            return new BaseActionType[]
            {
                new EditObjectAction(typeof(ElementRegistration), "Set Description Generation Settings", "", "Edit Description Generation Settings", elementRegistration.ExtensionData, null, SetDescriptionGenerator)
                {
                    OkActionName = "SAVE",
                    CancelActionName = null
                }
            };
        }

        /// <summary>
        /// Only the settings object is stored on save; the registration itself is left as is.
        /// </summary>
        private void SetDescriptionGenerator(AbstractUserContext usercontext, object obj)
        {
            DescriptionGeneratorExtensionData persona = ((DescriptionGeneratorExtensionData)obj);
            new DynamicORM().Store(persona);
        }

        public override string Name
        {
            get
            {
                return "Generate Description";
            }
        }

        public override bool IsUserSettable => false;
    }
}
