/*
 * A flow step that, when started, cancels the flow execution whose ID is held by the top tracking
 * entry of the current engine. It declares no outcome scenarios, and its default shape is a small
 * circular waypoint with no image, a light grey border and a black fill.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Theme;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// A step that cancels the current flow execution
    /// </summary>
    [ShapeImageAndColorProvider(null, "flow step images|log.svg")]
    [AutoRegisterStep("Cancel Current Flow Execution", "Flow Management")]
    [Writable]
    public class CancelCurrentFlowExecution : IAsyncStep, IStepWithDefaultShapeSettings
    {
        // IAsyncStep
        public void Start(StepStartData data)
        {
            // The tracking ID is read from the engine running this step at the moment Start is
            // called, so the cancel applies to whichever execution is on top of its tracking data
            // then.
            FlowEngine.CancelFlowExecution(FlowEngine.CurrentEngine.GetTopFlowTrackingData().FlowTrackingID);
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // An empty array gives the step no outgoing outcomes to connect in the designer.
                return new OutcomeScenarioData[0];
            }
        }

        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                // The waypoint is 23 wide and 42 high, and its colours are hex names: #d3d3d3
                // (light grey) for the border and #000000 (black) for the background.
                return new FlowStepShapeSettings
                {
                    HasImage = false, 
                    ShapeType = FlowStepShapeType.Waypoint, 
                    WaypointType = FlowStepWaypointType.Circle, 
                    ShapeSettings = new FlowStepCustomShapeSettings
                    {
                        BorderColor = new NorbeTix.UI.Utilities.DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = "#d3d3d3"
                        },
                        BackgroundColor = new NorbeTix.UI.Utilities.DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = "#000000"
                        }
                    },
                    Width = 23,
                    Height = 42
                };
            }
        }
    }
}
