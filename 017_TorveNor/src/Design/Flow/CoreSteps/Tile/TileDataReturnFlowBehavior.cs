/*
 * Flow behavior for flows that return a single tile's data: it declares one "Done" output that
 * carries a TileData value and is open for users to choose. Its validation fills in a new flow:
 * when the flow holds just a start and an end step with nothing wired from the start, it adds a
 * CreateTileDataReturnStep between them, connects both sides, and maps the new step's TileData
 * output into the end step. Base validation runs afterward in every case.
 */
using System.Linq;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.Mapping.InputImpl;

namespace TorveNor.Design.Flow.CoreSteps.Tile
{
    public class TileDataReturnFlowBehavior : TileReturnFlowBehavior
    {
        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                // The single output name "TileData" is the same name the auto-inserted step's
                // output is looked up by and mapped to in RunFlowValidation.
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(typeof(TileData), "TileData") }) };
            }
        }

        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            // The scaffolding is added only for a two-step flow that has both a start and an end
            // step; any other shape skips straight to base validation.
            if (flow.Steps.Length == 2)
            {
                var startSteps = flow.GetStepsOfType(typeof(StartStep));
                var endSteps = flow.GetStepsOfType(typeof(EndStep));

                if (startSteps.Length == 0) return new ValidationIssue[0];
                if (endSteps.Length == 0) return new ValidationIssue[0];

                // Only an untouched start step, one with no outbound connection, triggers the
                // insertion, so flows the user has already wired are left alone.
                if (flow.GetOutboundConnectionsFromStep(startSteps.FirstOrDefault()).Length == 0)
                {
                    //CREATE A CreateTileDataReturnStep STEP AND ADD IT TO THE FLOW
                    CreateTileDataReturnStep step = new CreateTileDataReturnStep();
                    FlowStep flowStep = new FlowStep(step);
                    flowStep.X = 200;
                    flowStep.Y = 100;
                    flowStep.Name = "Create Tile Data";
                    flow.AddStep(flowStep);

                    // Wires start to the new step and the new step to the end through the
                    // connection names and port numbers shown; these must match what the start,
                    // new and end steps expose.
                    flow.AddStepConnection(startSteps.FirstOrDefault(), "done", 1, flowStep, 3);
                    flow.AddStepConnection(flowStep, "Done", 2, endSteps.FirstOrDefault(), 0);

                    // First throws if the new step has no outcome or no output named "TileData",
                    // so CreateTileDataReturnStep must keep that output on its first outcome.
                    var TileDataFromNewStepOutput = step.OutcomeScenarios
                        .First()                    // expecting only 1 scenario for this Tile Return step.
                        .OutputData
                        .First(output => output.Name == "TileData");

                    endSteps.FirstOrDefault().AddInputMapping(new SelectValueInputMapping(TileDataFromNewStepOutput, "TileData"));
                }
            }

            // Base validation runs on the flow as it stands, including any step just inserted.
            return base.RunFlowValidation(flow);
        }
        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }
    }
}
