/*
 * Supplies the flow designer's toolbox with the form-rule steps: one fixed root category, the list
 * of steps shown under it, text search over that list, and construction of a step instance from
 * its id. GetStepsInformation builds the entries, each carrying a step class's STEP_ID and
 * STEP_LABEL, and CreateStep maps those same ids back to new instances, so the two must be kept in
 * line when a step is added or removed. SearchSteps reuses GetStepsInformation instead of keeping
 * its own list. All other lookups (favorites, sub-categories, anchor and data-description queries)
 * return empty arrays.
 */
using TorveNor.Design.Flow;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using FlowStepToolboxInformation = TorveNor.Design.Flow.FlowStepToolboxInformation;
using TorveNor.Utilities;
using NorbeTix.UI.Forms;


namespace TorveNor.ComponentData
{
    public class FormRuleFlowFactory : BaseFlowEntityFactory
    {
        /// <summary>
        /// Serves both as the single root category and as the only node path GetStepsInformation
        /// answers to, so renaming it changes both at once.
        /// </summary>
        private const string FORM_RULE_CATEGORY_NAME = "Form Rules";
        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[]
            {
                FORM_RULE_CATEGORY_NAME
            };
        }

        /// <summary>
        /// Anchor-based lookup offers nothing; the empty array means no steps rather than null.
        /// </summary>
        public override TorveNor.Design.Flow.FlowStepToolboxInformation[] FindStepsByAnchorData(string flowSessionId, string stepId)
        {
            return new FlowStepToolboxInformation[0];
        }

        /// <summary>
        /// No favorites are suggested for any flow or folder.
        /// </summary>
        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        /// <summary>
        /// No sub-categories, so the toolbox tree has a single level under the root.
        /// </summary>
        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            return new string[0];
        }

        /// <summary>
        /// Returns entries only for a path of exactly one node equal to the root category; a null
        /// array, an empty one, a deeper path or any other name yields an empty array.
        /// </summary>
        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null || nodes.Length != 1 || nodes[0] != FORM_RULE_CATEGORY_NAME)
            {
                return new FlowStepToolboxInformation[0];
            }

            // Each entry pairs a display label and the incoming nodes with a STEP_ID that
            // CreateStep later receives; sixteen steps are listed, and the array keeps this order.
            return new List<FlowStepToolboxInformation>()
            {
                new FlowStepToolboxInformation("Set Control Value", nodes, SetFormControlValue.STEP_ID )
                {
                    // DefaultName takes the step class's STEP_LABEL, while the first argument is a
                    // literal, so the two are set independently and changing one does not change
                    // the other.
                    AdditionalData = new StepCreationInfo(){ DefaultName = SetFormControlValue.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Get Control Value", nodes, GetFormControlValue.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = GetFormControlValue.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Enable Control", nodes, EnableControlStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = EnableControlStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Enable Multiple Controls", nodes, EnableMultipleControlsStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = EnableMultipleControlsStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Disable Control", nodes, DisableControlStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = DisableControlStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Disable Multiple Controls", nodes, DisableMultipleControlsStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = DisableMultipleControlsStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Show Control", nodes, ShowControlStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = ShowControlStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Show Multiple Controls", nodes, ShowMultipleControlsStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = ShowMultipleControlsStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Hide Control", nodes, HideControlStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = HideControlStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Hide Multiple Controls", nodes, HideMultipleControlsStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = HideMultipleControlsStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Clear Validations", nodes, ClearValidationOnControlStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = ClearValidationOnControlStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Set Validations", nodes, SetValidationOnControlStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = SetValidationOnControlStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Clear All Validations", nodes, ClearAllValidationsStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = ClearAllValidationsStep.STEP_LABEL}
                },
                 new FlowStepToolboxInformation("Exit Form", nodes, ExitFormStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = ExitFormStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Get Form Data Value", nodes, GetFormDataValueStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = GetFormDataValueStep.STEP_LABEL}
                },
                new FlowStepToolboxInformation("Clear Particular Validation", nodes, ClearParticularValidationOnControlStep.STEP_ID )
                {
                    AdditionalData = new StepCreationInfo(){ DefaultName = ClearParticularValidationOnControlStep.STEP_LABEL}
                },
            }.ToArray();
        }

        /// <summary>
        /// Builds a fresh step for an id taken from GetStepsInformation; nodes and additionalInfo
        /// are not consulted. Every id listed there has a case here, and an unknown id returns
        /// null.
        /// </summary>
        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // Case labels must be compile-time constants, so STEP_ID values stay const, and two
            // step classes sharing one id value would stop this switch from compiling.
            switch (stepId)
            {
                case GetFormControlValue.STEP_ID:
                    return new GetFormControlValue();
                case SetFormControlValue.STEP_ID:
                    return new SetFormControlValue();
                case EnableControlStep.STEP_ID:
                    return new EnableControlStep();
                case EnableMultipleControlsStep.STEP_ID:
                    return new EnableMultipleControlsStep();
                case DisableControlStep.STEP_ID:
                    return new DisableControlStep();
                case DisableMultipleControlsStep.STEP_ID:
                    return new DisableMultipleControlsStep();
                case ShowControlStep.STEP_ID:
                    return new ShowControlStep();
                case ShowMultipleControlsStep.STEP_ID:
                    return new ShowMultipleControlsStep();
                case HideControlStep.STEP_ID:
                    return new HideControlStep();
                case HideMultipleControlsStep.STEP_ID:
                    return new HideMultipleControlsStep();
                case ClearValidationOnControlStep.STEP_ID:
                    return new ClearValidationOnControlStep();
                case SetValidationOnControlStep.STEP_ID:
                    return new SetValidationOnControlStep();
                case ClearAllValidationsStep.STEP_ID:
                    return new ClearAllValidationsStep();
                case ExitFormStep.STEP_ID:
                    return new ExitFormStep();
                case ClearParticularValidationOnControlStep.STEP_ID:
                    return new ClearParticularValidationOnControlStep();
                case GetFormDataValueStep.STEP_ID:
                    return new GetFormDataValueStep();
            }
            return null;
        }

        /// <summary>
        /// Filters the full entry list by a case-insensitive substring test on Label; entries with
        /// a null Label are dropped because the comparison with true fails. For example, if the
        /// labels are the display names above, a search for VALID keeps four entries: Clear
        /// Validations, Set Validations, Clear All Validations and Clear Particular Validation.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return GetStepsInformation(new[] { FORM_RULE_CATEGORY_NAME }, flowId, folderId).Where(s => s.Label?.ToLowerInvariant().Contains(searchString?.ToLowerInvariant()) == true).ToArray();
        }

        /// <summary>
        /// Steps are not offered by data type, so data-description lookups and searches return
        /// empty arrays.
        /// </summary>
        public override FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override FlowStepToolboxInformation[] SearchStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId, string searchString)
        {
            return new FlowStepToolboxInformation[0];
        }

        /// <summary>
        /// Anchor search matches FindStepsByAnchorData and likewise finds nothing.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchStepsByAnchorData(string flowSessionId, string stepId, string searchString)
        {
            return new FlowStepToolboxInformation[0];
        }
    }
}
