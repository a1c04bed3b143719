/*
 * Defines the behavior of converter flows, which take inputs and return a single value for use in
 * the mapping editor. It limits these flows to sync steps and gives them their own name, category,
 * favorites key and gallery image, and users can select it. Its validation requires exactly one
 * outcome scenario with typed output data. It then checks that each end step has the same outcome
 * name as that scenario and a first output of the same type.
 */
using TorveNor.ServiceLayer.Services.Context;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;


namespace TorveNor.Design.Flow
{
    public class ConverterFlowBehavior : DefaultFlowBehavior, ISyncFlowBehavior
    {
        public override bool OnlySyncSteps
        {
            get { return true; }
        }

        public override string GetUserMessage(Flow f)
        {
            return "Converter flows take in one or more inputs and output a single value.  This value can be used in mapping editor to do data conversion.";
        }

        public override string FavoritesAndRecentKey
        {
            get { return "SyncFlow"; }
        }

        public override string Category
        {
            get { return "Converter"; }
        }

        /// <summary>
        /// Every issue is attached to an end step, so a flow with no end steps yields no issues
        /// even when its outcome scenarios are wrong.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            List<ValidationIssue> toReturn = new List<ValidationIssue>();
            FlowStep[] endSteps = flow.GetStepsOfType(typeof(EndStep));
            // Without exactly one outcome scenario every end step is flagged and no further checks run.
            if (flow.OutcomeScenarios == null || flow.OutcomeScenarios.Length != 1) 
            {
                foreach (FlowStep step in endSteps) 
                {
                    toReturn.Add(new ValidationIssue(step, "Converter flows need to have one outcome scenario"));
                }
                return toReturn.ToArray();
            }
            // Only the first output of the single scenario is checked: it must exist and have a
            // type.
            if (flow.OutcomeScenarios[0].OutputData == null || flow.OutcomeScenarios[0].OutputData.Length == 0 || flow.OutcomeScenarios[0].OutputData[0].Type == null)
            {
                foreach (FlowStep step in endSteps)
                {
                    toReturn.Add(new ValidationIssue(step, "Converter flows must have outcome data"));
                }
            }
            else if(flow.OutcomeScenarios.Length == 1)
            {
                string expectedName = flow.OutcomeScenarios[0].ExitPointName;
                DataDescription expectedData = flow.OutcomeScenarios[0].OutputData[0];
                foreach (FlowStep step in endSteps) 
                {
                    if( ((step.WrappedStep) as EndStep).OutcomeName != expectedName)
                    {
                        toReturn.Add(new ValidationIssue(step, "All end steps in converter flows must have same outcome name"));
                    }
                    // Only the first output of the end step's first outcome scenario is
                    // considered.
                    if (step.OutcomeScenarios[0].OutputData == null || step.OutcomeScenarios[0].OutputData.Length == 0 || step.OutcomeScenarios[0].OutputData[0].Type == null)
                    {
                        toReturn.Add(new ValidationIssue(step, "Flow step must output data"));
                    }
                    else
                    {
                        // Types are compared by GetTypeName, so an end step that outputs a String
                        // fails when the scenario expects an Int32.
                        if (step.OutcomeScenarios[0].OutputData[0].Type.GetTypeName() != expectedData.Type.GetTypeName())
                        {
                            toReturn.Add(new ValidationIssue(step, "Flow step must have output data that matches"));
                        }
                    }
                }
            }
            return toReturn.ToArray();
        }

        public override string Name
        {
            get { return "Converter Flow"; }
        }

        public override bool IsUserSettable
        {
            get { return true; }
        }
        public override string CreateGalleryImage => "behavior icons|convert.svg";
    }
}
