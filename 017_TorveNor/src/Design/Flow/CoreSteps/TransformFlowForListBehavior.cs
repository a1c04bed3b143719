/*
 * Flow behavior for the child flow that a RunTransformFlowForList step runs once per item. The
 * child flow's id carries the calling step's id after its last dot, and GetFlowStep uses that to
 * find the step, preferring the copy being edited. From that step the behavior declares the
 * child's "Input" with the item type and a "Done" outcome carrying "OutputData" of the step's
 * output type. During validation it adds or fixes the matching end step. It also hides flow inputs
 * and keeps these flows out of recent results and user choice.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    public class TransformFlowForListBehavior : DefaultFlowBehavior
    {
        public override bool ShowFlowInputs { get { return false; } }

        public override bool IncludeInRecentResults { get { return false; } }

        public override bool IsUserSettable { get { return false; } }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            FlowStep flowStep = GetFlowStep(flow);
            if (flowStep != null)
            {
                // Any declared Input is removed and re-added with the calling step's item type, so
                // the child has one Input of the current type.
                List<DataDescription> copy = new List<DataDescription>(inputData.Where(i => i.Name != "Input"));
                RunTransformFlowForList step = flowStep.GetStep<RunTransformFlowForList>();
                copy.Add(new DataDescription(step.InputType, "Input"));

                // When the wrapped step exposes all flow data, the parent flow's data at that step
                // is added, skipping names already present and Input.
                if (flowStep != null && flowStep.WrappedStep is IExposeAllFlowData && (flowStep.WrappedStep as IExposeAllFlowData).ExposeAllFlowData)
                {
                    String[] allNames = copy.Select(i => i.Name).ToArray();
                    FlowStep[] flowSteps;
                    IEnumerable<DataDescription> extraData = FlowEditService.GetDataDescriptionForFlowAndStep(flowStep.Flow.Id, flowStep.FlowStepId, out flowSteps, true).Where(dd => !allNames.Contains(dd.Name) && dd.Name != "Input");
                    copy.AddRange(extraData);
                }

                return copy.ToArray();
            }
            else
            {
                return inputData;
            }
        }

        static FlowStep GetFlowStep(Flow flow)
        {
            FlowStep originalStep = null;
            // For example, id "F1.S2" gives step id "S2" and flow id "F1". An id without a dot
            // returns null, and callers then fall back to plain defaults.
            if (flow.Id != null && flow.Id.Contains("."))
            {
                string stepId = flow.Id.Split('.').Last();
                string flowId = flow.Id.Replace("." + stepId, "");
                Flow originalFlow = FlowEngine.GetFlow(flowId);
                Flow editedOriginalFlow = FlowEditService.GetFlowIAmEditing(flowId);

                if (originalFlow == null)
                {
                    // Throws when the parent flow cannot be found, even if an edited copy of it
                    // exists.
                    throw new LoggedException("Could not find flow " + flowId);
                }
                // The step is looked up in the edited copy first, so unsaved changes to the
                // calling step apply; the stored flow is the fallback.
                if (editedOriginalFlow != null)
                {
                    originalStep = editedOriginalFlow.GetStepById(stepId);
                }
                if (originalStep == null)
                {
                    originalStep = originalFlow.GetStepById(stepId);
                }
            }
            return originalStep;
        }

        public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
        {
            FlowStep flowStep = GetFlowStep(f);
            if (flowStep != null)
            {
                RunTransformFlowForList step = flowStep.GetStep<RunTransformFlowForList>();
                if (step.OutputType != null)
                {
                    return new OutcomeScenarioData[1] { new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(step.OutputType, "OutputData") }) };
                }
            }
            return new OutcomeScenarioData[1] { new OutcomeScenarioData("Done") };
        }

        static void VerifyEnds(Flow f)
        {
            FlowStep flowStep = GetFlowStep(f);

            if (flowStep != null)
            {
                RunTransformFlowForList step = flowStep.GetStep<RunTransformFlowForList>();
                if (step.OutputType != null)
                {
                    // Ensures that a "Done" end step declares OutputData. With no end steps or no
                    // Done end, one is created. A Done end lacking OutputData has its inputs
                    // replaced by that single definition.
                    FlowStep[] ends = f.GetStepsOfType(typeof(EndStep));

                    if (ends == null)
                    {
                        CreateDefaultOutcome(f, step.OutputType);
                    }
                    else
                    {
                        FlowStep endDone = ends.FirstOrDefault(fs => { EndStep end = fs.WrappedStep as EndStep; return end != null && end.OutcomeName == "Done"; });
                        if (endDone == null)
                        {
                            CreateDefaultOutcome(f, step.OutputType);
                        }
                        else
                        {
                            EndStep endStep = endDone.WrappedStep as EndStep;
                            if (endStep != null && endStep.InputDataDefinitions.All(idd => idd.Name != "OutputData"))
                            {
                                endStep.InputDataDefinitions = new EndStepDataDescription[] { new EndStepDataDescription() { Name = "OutputData", Type = step.OutputType, IsArray = false } };
                            }
                        }
                    }
                }
            }
        }

        static void CreateDefaultOutcome(Flow flow, DecisionsType outputType)
        {
            EndStep endStep = new EndStep("Done");
            FlowStep endFlowStep = new FlowStep(endStep) { Name = "Done", X = 200, Y = 250 };
            List<EndStepDataDescription> edd = new List<EndStepDataDescription>();
            EndStepDataDescription data = new EndStepDataDescription();
            data.Name = "OutputData";
            data.Type = outputType;
            data.IsArray = false;
            edd.Add(data);
            endStep.InputDataDefinitions = edd.ToArray();

            flow.AddStep(endFlowStep);
        }

        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            // Validation changes the flow to fix its end step and reports no issues.
            VerifyEnds(flow);
            return new ValidationIssue[0];
        }

        public override String GetUserMessage(Flow f)
        {
            return "This flow takes in an item and returns (optionally) a value for each item.  The type of this value is set on the calling flow step.";
        }
    }
}
