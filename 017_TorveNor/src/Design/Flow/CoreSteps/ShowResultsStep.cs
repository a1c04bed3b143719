/*
 * A designer-only debugging annotation step. When added to a flow it renames itself Results. Its
 * default shape is 250 by 250, white with a gray one-pixel border, and shows an image. Its Start
 * method does nothing.
 */
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Debugging Results", "Flow Management", "Debugging")]
    [ShapeImageAndColorProvider(null, "flow step images|debugging_results.svg")]
    public class ShowResultsStep : BaseAnnotationStep, IAsyncStep, IStepWithDefaultShapeSettings
    {

        public override void AddedToFlow()
        {
            base.AddedToFlow();

            // Set after base.AddedToFlow, so this name replaces any name given there.
            this.FlowStep.Name = "Results";
            
        }

        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                // Without a FlowStep, the parameterless settings are used. In both cases size,
                // image and colors are overwritten below.
                FlowStepShapeSettings ret = (this.FlowStep != null) ? new FlowStepShapeSettings(this.FlowStep) : new FlowStepShapeSettings();
                ret.Width = 250;
                ret.Height = 250;
                ret.HasImage = true;
                ret.ShapeSettings = new FlowStepCustomShapeSettings
                {
                    OverrideBackgroundColor = true,
                    BackgroundColor = NorbeTix.UI.Utilities.DesignerColor.Solid("white"),
                    OverrideBorderColor = true,
                    BorderColor = NorbeTix.UI.Utilities.DesignerColor.Solid("gray"),
                    OverrideBorderWidth = true,
                    BorderWidth = 1
                };
                return ret;                
            }
        }

        /// <summary>
        /// The body is empty, so running the step does no work.
        /// </summary>
        public void Start(StepStartData data)
        {
        }
    }
}
