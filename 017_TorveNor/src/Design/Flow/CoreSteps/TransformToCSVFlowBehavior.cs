/*
 * Flow behavior given to the child flows that RunTransformFlowForCSV creates. It hides the child
 * flow's inputs, keeps it out of recent results and out of user selection, and declares a
 * "RowData" input. It also takes the "Done" output type from the owning step, which it finds by
 * splitting the child flow id "parentFlowId.stepId". Validation repairs the flow so that a "Done"
 * end step with an "OutputData" input exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using System.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.CoreSteps
{
    public class TransformToCSVFlowBehavior : DefaultFlowBehavior
    {
        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        public override bool IsUserSettable
        {
            get{
                return false;
            }
        }

        /// <summary>
        /// Adds the "RowData" row input. When the owning step exposes all flow data, it also adds
        /// the data visible at that step in the parent flow, including flow control data, and skips
        /// names already declared and "RowData". If the owning step cannot be found, the inputs are
        /// returned unchanged.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            FlowStep flowStep = GetFlowStep(flow);
            if (flowStep != null)
            {
                List<DataDescription> list = new List<DataDescription>(inputData);
                list.Add(new DataDescription(typeof(DynamicDataRow), "RowData"));

                if (flowStep != null && flowStep.WrappedStep is IExposeAllFlowData && (flowStep.WrappedStep as IExposeAllFlowData).ExposeAllFlowData)
                {
                    string[] allNames = list.Select(i => i.Name).ToArray();

                    FlowStep[] steps = null;

                    list.AddRange(from dd in FlowEditService.GetDataDescriptionForFlowAndStep(flowStep.Flow.Id, flowStep.FlowStepId, out steps, includeFlowControlData: true)
                                          where !allNames.Contains(dd.Name) && dd.Name != "RowData"
                                          select dd);
                }
                return list.ToArray();
            }

            return inputData;
        }

        /// <summary>
        /// Splits the id on dots. For "p1.s7", p1 names the parent flow and s7 the step, and any
        /// parts after the second are ignored. The step is taken from the parent as currently
        /// edited if there is one, otherwise from the stored parent. Returns null for ids without a
        /// dot, and throws when the stored parent is missing even if an edited copy exists.
        /// </summary>
        private static FlowStep GetFlowStep(Flow flow)
        {
            FlowStep flowStep = null;
            if (flow.Id != null && flow.Id.Contains("."))
            {
                String[] IDs = flow.Id.Split('.');

                Flow parentFlow = FlowEngine.GetFlow(IDs[0]);
                Flow inMemoryParent = BaseEditService<Flow, FlowStep>.GetFlowIAmEditing(IDs[0]);

                if (parentFlow == null)
                    throw new LoggedException("Could not find flow " + IDs[0]);

                if (inMemoryParent != null)
                    flowStep = inMemoryParent.GetStepById(IDs[1]);

                if (flowStep == null)
                    flowStep = parentFlow.GetStepById(IDs[1]);
            }

            return flowStep;
        }

        /// <summary>
        /// The "OutputData" name here matches the input that VerifyEnds and CreateDefaultOutcome
        /// put on the "Done" end step.
        /// </summary>
        public override OutcomeScenarioData[] GetDefaultOutputs(TorveNor.Design.Flow.Flow f)
        {
            FlowStep flowStep = GetFlowStep(f);
            if (flowStep != null)
            {
                RunTransformFlowForCSV step = flowStep.GetStep<RunTransformFlowForCSV>();
                if (step.OutputType != null)
                {
                    return new OutcomeScenarioData[] {
                        new OutcomeScenarioData("Done", new DataDescription(step.OutputType, "OutputData"))
                    };
                }
            }

            return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done")
                };
        }

        /// <summary>
        /// Ensures the flow has an end step with outcome "Done", creating one when there are no end
        /// steps or none named "Done". If an existing one lacks an "OutputData" input, its input
        /// definitions are replaced by a single "OutputData" of the step's output type, which drops
        /// any others.
        /// </summary>
        private static void VerifyEnds(Flow f)
        {
            FlowStep flowStep = GetFlowStep(f);
            if (flowStep != null)
            {
                RunTransformFlowForCSV step = flowStep.GetStep<RunTransformFlowForCSV>();

                FlowStep[] endSteps = f.GetStepsOfType(typeof(EndStep));
                if (endSteps == null)
                {
                    CreateDefaultOutcome(f, step.OutputType);
                }
                else
                {
                    FlowStep endStep = endSteps.FirstOrDefault((fs) =>
                    {
                        EndStep candidate = fs.WrappedStep as EndStep;
                        return candidate != null && candidate.OutcomeName == "Done";
                    });
                    if (endStep == null)
                    {
                        CreateDefaultOutcome(f, step.OutputType);
                    }
                    else
                    {
                        EndStep es = endStep.WrappedStep as EndStep;
                        if (es == null || es.InputDataDefinitions.All((idd) => idd.Name != "OutputData"))
                        {
                            es.InputDataDefinitions = new EndStepDataDescription[]
                            {
                            new EndStepDataDescription()
                            {
                                Name = "OutputData",
                                Type = step.OutputType,
                                IsArray = false
                            }
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a "Done" end step at the fixed position (200, 250) with one non-array "OutputData"
        /// input of the given type.
        /// </summary>
        private static void CreateDefaultOutcome(Flow flow, DecisionsType outputType)
        {
            IStep step = new EndStep("Done");
            FlowStep flowStep = new FlowStep(step)
            {
                Name = "Done",
                X = 200,
                Y = 250
            };

            ((EndStep)step).InputDataDefinitions = new List<EndStepDataDescription>()
            {
                new EndStepDataDescription()
                {
                    Name = "OutputData",
                    Type = outputType,
                    IsArray = false
                }
            }.ToArray();

            flow.AddStep(flowStep);
        }
        /// <summary>
        /// Never reports issues. It runs VerifyEnds, which may add or change steps in the flow.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            VerifyEnds(flow);
            return new ValidationIssue[0];
        }
    }
}
