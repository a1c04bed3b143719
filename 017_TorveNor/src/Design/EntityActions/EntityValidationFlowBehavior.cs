/*
 * Defines behaviors for flows tied to an entity's validation, save and delete points. They all
 * handle inputs the same way: the entity type named in the folder's extension is passed, along
 * with the declared inputs or the runtime values, to ExtensionHelper. The base behavior hides flow
 * inputs, constrains outputs, allows only sync steps and reports no validation issues. The
 * after-save and after-delete variants lift the sync-only limit. The action variant declares
 * "Valid" and "Invalid" outcomes, and during validation it adds an end step for each of these
 * outcomes that has no matching end step in the flow.
 */
using System;
using System.Linq;
using TorveNor.Utilities;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design;

namespace TorveNor.Design.EntityActions
{
    public class EntityValidationFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// The declared inputs are reshaped by ExtensionHelper for the folder's entity type; an
        /// unknown folder returns the declarations unchanged.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            List<DataDescription> inputs = new List<DataDescription>(inputData);

            Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), flow.FolderId);
            if (folder == null)
            {
                return inputData;
            }
            Type entityType = TypeUtilities.FindTypeByFullName(folder.GetExtensionData<EntityActionsFolderExtention>().TypeName, true);

            return ExtensionHelper.ProcessInputsForEntity(entityType, inputs.ToArray()).ToArray();
        }

        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
            // The first named value is taken as the entity ID; if it is not a string, the id
            // becomes null.
            string id = data[data.DataNames[0]] as string;
            string folderId = flow.FolderId;

            // The call fails only when both the ID is empty and no "Entity" value is given; either
            // one is enough to go on.
            if (string.IsNullOrEmpty(id) && data["Entity"] == null)
            {
                throw new LoggedException(String.Format("{0} does not have EntityID and Entity in the Input", flow.Name));
            }

            // The input check above runs before this lookup, so missing input throws even when the
            // folder cannot be found.
            Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), folderId);
            if (folder == null)
            {
                return;
            }
            Type type = TypeUtilities.FindTypeByFullName(folder.GetExtensionData<EntityActionsFolderExtention>().TypeName, true);

            // ExtensionHelper fills the runtime data for the entity type.
            ExtensionHelper.ProcessInputForEntity(type, data);

        }

        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        public override bool ConstrainFlowOutputs
        {
            get { return true; }
        }

        public override bool OnlySyncSteps
        {
            get { return true; }
        }


        /// <summary>
        /// No validation issues are ever reported for these flows.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow.Flow flow)
        {
            return new ValidationIssue[0];
        }

        public override string Name
        {
            get { return "Entity Validation Flow"; }
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }
    }

    public class EntityValidationActionFlowBehavior : EntityValidationFlowBehavior
    {
        /// <summary>
        /// A new pair of outcomes is built on every read, so callers never share the arrays.
        /// </summary>
        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Valid"),
                    new OutcomeScenarioData("Invalid", new DataDescription[] { new DataDescription(SelveNo.GetDecisionsTypeByName(typeof(ValidationIssue)), "ValidationIssues", true, false, false) })
                };
            }
        }

        public override string Name
        {
            get
            {
                return "Entity Validation Flow";
            }
        }

        public override ValidationIssue[] RunFlowValidation(Flow.Flow flow)
        {
            // For each default outcome, the flow is searched for an end step that already fits it.
            // A missing one is added, and the method still reports no issues.
            if (this.DefaultOutputs != null)
            {
                foreach (OutcomeScenarioData outcomeScenarioData in this.DefaultOutputs)
                {
                    bool scenarioExists = false;
                    // Existing outcomes are matched by exit point name; if none match, the flag
                    // stays false and a new end step is added.
                    var existingOutcomes = flow.OutcomeScenarios.Where(x => x.ExitPointName == outcomeScenarioData.ExitPointName);
                    foreach (var outcome in existingOutcomes)
                    {
                        scenarioExists = false;
                        // Only end steps whose outcome name equals this outcome's exit point are
                        // examined.
                        foreach (var step in flow.Steps.Where(f => f.Step is EndStep && (f.Step as EndStep).OutcomeName == outcome.ExitPointName ).Select(f => f.Step).OfType<EndStep>())
                        {
                            // An outcome without output data matches any end step with no input
                            // data; once set, the flag is not cleared for that outcome.
                            if ((outcomeScenarioData.OutputData == null || outcomeScenarioData.OutputData.Length == 0))
                            {
                                if (step.InputData == null || step.InputData.Length == 0)
                                {
                                    scenarioExists = true;
                                    continue;
                                }
                            }
                            else if (step.InputData != null && (step.InputData.Length == outcomeScenarioData.OutputData.Length))
                            {
                                // An equal count of inputs is required, and then every expected
                                // name must be present with an equal type, in any order. Steps
                                // with a different count leave the flag as it was, so the last
                                // equal-count step decides.
                                scenarioExists = true;
                                foreach (DataDescription dataDescription in outcomeScenarioData.OutputData)
                                {
                                    if (!step.InputData.Where(f => f.Name == dataDescription.Name && f.Type.Equals(dataDescription.Type)).Any())
                                    {
                                        scenarioExists = false;
                                    }
                                }
                            }
                            
                        }
                        // The search stops at the first outcome with a fitting end step.
                        if (scenarioExists)
                        {
                            break;
                        }
                    }
                    FlowStep step1 = null;
                    // For example, if the flow has no "Invalid" end step carrying a matching
                    // "ValidationIssues" input, a new "Invalid" end step is added at position 200,
                    // 250.
                    if (!scenarioExists)
                    {
                        EndStep endStep = new EndStep(outcomeScenarioData.ExitPointName);
                        step1 = new FlowStep(endStep)
                        {
                            Name = outcomeScenarioData.ExitPointName,
                            X = 200,
                            Y = 250
                        };

                        List<EndStepDataDescription> dataDescriptions = new List<EndStepDataDescription>();
                        if (outcomeScenarioData.OutputData != null)
                        {
                            foreach (DataDescription dataDescription in outcomeScenarioData.OutputData)
                            {
                                EndStepDataDescription data = new EndStepDataDescription();
                                data.Name = dataDescription.Name;
                                data.Type = dataDescription.Type;
                                // The output's IsList flag becomes the end step input's IsArray
                                // flag.
                                data.IsArray = dataDescription.IsList;
                                dataDescriptions.Add(data);
                            }
                        }
                        endStep.InputDataDefinitions = dataDescriptions.ToArray();
                        // The flow itself is changed during validation.
                        flow.AddStep(step1);
                    }
                }
            }

            return new ValidationIssue[0];
        }
    }
    public class EntityBeforeSaveFlowBehavior : EntityValidationFlowBehavior
    {
        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
            // Runtime input handling stays the same as in the base validation flow.
            base.ProcessInputValues(flow, data);
        }
    }

    public class EntityAfterSaveFlowBehavior : EntityValidationFlowBehavior
    {
        /// <summary>
        /// Unlike the validation and before-save flows, this one may use steps that are not sync.
        /// </summary>
        public override bool OnlySyncSteps
        {
            get 
            {
                return false;
            }
        }

        public override string GetUserMessage(Flow.Flow f)
        {
            return "This flow is run every time an entity of this type is saved.  Please take care not use any save or assigned steps that could cause this entity to be saved in a cycle.";
        }
    }
    
    public class EntityBeforeDeleteFlowBehavior : EntityValidationFlowBehavior
    {
    }

    public class EntityAfterDeleteFlowBehavior : EntityValidationFlowBehavior
    {
        public override bool OnlySyncSteps
        {
            get
            {
                return false;
            }
        }
    }
    
}
