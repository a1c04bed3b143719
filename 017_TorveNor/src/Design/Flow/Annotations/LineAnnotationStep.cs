/*
 * Defines a flow step drawn as a plain line. Its default shape settings give no shape, a
 * transparent background and a black border 2 wide. Its additional data marks it as an arrow step
 * that allows negative size, with the arrowhead hidden.
 */
using System.Collections.Generic;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    [ShapeImageAndColorProvider(null, "material-design|horizontal-line-remove-button.svg")]
    public class LineAnnotationStep : BaseAnnotationStep, IStepWithDefaultShapeSettings
    {

        public FlowStepShapeSettings DefaultShapeSettings => new FlowStepShapeSettings(FlowStep)
        {
            ShapeType = FlowStepShapeType.None,
            ShapeSettings = new FlowStepCustomShapeSettings
            {
                OverrideBackgroundColor = true,
                BackgroundColor = DesignerColor.Transparent,
                OverrideBorderWidth = true,
                BorderWidth = 2,
                OverrideBorderColor = true,
                BorderColor = DesignerColor.Solid("black")
            }
        };


        public override DataPair[] GetAdditionalData()
        {
            // Base pairs come first, with null treated as empty, and the three flags are appended
            // after them.
            return new List<DataPair>(base.GetAdditionalData() ?? new DataPair[0]).Also(list =>
            {
                list.Add(new DataPair("__isArrowStep", true));
                list.Add(new DataPair("__allowNegativeSize", true));
                list.Add(new DataPair("__hideArrowHead", true));
            }).ToArray();
        }
    }
}
