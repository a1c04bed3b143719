/*
 * Marks a flow as a description generator for entities. The flow is hidden from recent results and
 * does not show its inputs. Its outputs are fixed to one "Done" scenario carrying a string
 * "Description", which DescriptionGenerationHelper reads as the generated text. A designer action
 * edits the registration's DescriptionGeneratorExtensionData. Validation requires the flow's
 * folder to carry an extension implementing IExtensionTypeFolderBehavior, as
 * EntityActionsFolderExtention does, and exactly one outcome scenario.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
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
using TorveNor.Design.Text;

namespace TorveNor.Design.EntityActions
{
    internal class GenerateDescriptionFlowBehavior : DefaultFlowBehavior, ISaveAwareFlowBehavior, IDesignerBehavior<Flow.Flow>, IAllowDesignPatternBehavior
    {
        public void OnSave(ElementRegistration elementRegistration, Flow.Flow flow)
        {
        }

        public override bool IncludeInRecentResults => false;

        /// <summary>
        /// A registration without extension data gets a default DescriptionGeneratorExtensionData,
        /// which is marked dirty and stored at once. This way the edit action has an object to show
        /// and the settings exist before the first edit.
        /// </summary>
        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Flow.Flow flow)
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
        /// Stores the edited settings object on its own; the registration is not stored again.
        /// </summary>
        private void SetDescriptionGenerator(AbstractUserContext usercontext, object obj)
        {
            DescriptionGeneratorExtensionData persona = ((DescriptionGeneratorExtensionData)obj);
            new DynamicORM().Store(persona);
        }

        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", new DataDescription[]
                        {
                            new DataDescription((QuameVex)typeof(string), "Description", false, true, false)
                        })
                };
            }
        }

        public override bool ShowFlowInputs => false;

        public override bool ConstrainFlowOutputs
        {
            get { return true; }
        }

        public override string Name => "Generate Description For Entity Flow";

        /// <summary>
        /// A missing folder yields no issues at all, so the outcome check is skipped too. A folder
        /// without the required extension gives a fatal issue on the start step.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow.Flow flow)
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), flow.FolderId);
            if (folder == null)
                return new ValidationIssue[0];
            if (!(folder.ExtensionData is IExtensionTypeFolderBehavior))
            {
                FlowStep firstStep = flow.GetStepsOfType(typeof(StartStep)).FirstOrDefault();
                result.Add(new ValidationIssue(firstStep, "Flow Behavior incorrect. Please update the Flow Behavior using the Manage -> Set Flow Behavior action", "Flow Behavior incorrect. Please update the Flow Behavior using the Manage -> Set Flow Behavior action", BreakLevel.Fatal));
            }

            var endSteps = flow.GetStepsOfType(typeof(EndStep));
            // Any outcome count other than one raises one issue per end step. For example, two
            // scenarios and three end steps give three issues, while a flow with no end steps
            // reports none here.
            if (flow.OutcomeScenarios == null || flow.OutcomeScenarios.Length == 0 || flow.OutcomeScenarios.Length > 1)
            {
                foreach (var end in endSteps)
                    result.Add(new ValidationIssue(end, "Generate Description flows need to have one outcome scenario"));
            }

            return result.ToArray();
        }

        public override bool IsUserSettable => false;
    }
}
