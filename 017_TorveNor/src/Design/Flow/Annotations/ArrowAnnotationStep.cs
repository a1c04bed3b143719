/*
 * Declares the arrow-image step. Its default shape has no shape type, a transparent background and
 * a black border of width 2, and its additional data adds flags that mark it as an arrow step
 * allowed a negative size.
 */
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    [StepImplementations.ShapeImageAndColorProvider(
            null,
            "flow step images|arrow.svg"
        )]
    public class ArrowAnnotationStep : BaseAnnotationStep, IStepWithDefaultShapeSettings, IStepWithAdditionalData
    {
        public FlowStepShapeSettings DefaultShapeSettings {
            // A new settings object is built on every read, so changing a returned instance leaves
            // the default as it was.
            get => new FlowStepShapeSettings(FlowStep) {
                ShapeType = FlowStepShapeType.None,
                ShapeSettings = new FlowStepCustomShapeSettings() {
                    OverrideBackgroundColor = true,
                    BackgroundColor = DesignerColor.Transparent,
                    OverrideBorderWidth = true,
                    BorderWidth = 2,
                    OverrideBorderColor = true,
                    BorderColor = DesignerColor.Solid("black")
                }
            };
        }

        public override ServiceLayer.Services.ContextData.DataPair[] GetAdditionalData()
        {
            // A null base result counts as empty. The two flags go after whatever the base
            // supplies, so the base's HasActions pair stays first.
            return ((base.GetAdditionalData() ?? new ServiceLayer.Services.ContextData.DataPair[] { }).ToList()
                .Also(list =>
                {
                    list.Add(new ServiceLayer.Services.ContextData.DataPair("__isArrowStep", true));
                    list.Add(new ServiceLayer.Services.ContextData.DataPair("__allowNegativeSize", true));
                })).ToArray();
        }
    }
}
