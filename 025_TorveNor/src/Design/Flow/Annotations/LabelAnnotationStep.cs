using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.Linq;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// Provides a simple way to put small text labels in your flows and on the UI.
    /// </summary>
    [Writable]
    public class LabelAnnotationStep : BaseAnnotationStepWithDynamicData, IDisplayStep
    {
        [WritableValue]
        private LabelAnchorPoint anchorPoint = LabelAnchorPoint.Center;

        public LabelAnnotationStep()
        {

        }
        /// <summary>
        /// Extends the base data with label markers; a null base result is treated as an empty
        /// list, so the three pairs are always present.
        /// </summary>
        public override DataPair[] GetAdditionalData()
        {
            return (base.GetAdditionalData() ?? new DataPair[] { })
                .ToList()
                .Also(list =>
                {
                    list.Add(new DataPair("__isLabelAnnotation", true));
                    // The label text is passed as a shape label override, the same key ShapeStep
                    // uses.
                    list.Add(new DataPair("__shapeLabelOverride", Text));
                    // The anchor is sent alongside the text so the renderer can keep that point
                    // fixed when the label resizes.
                    list.Add(new DataPair("__labelAnchor", anchorPoint));
                })
                .ToArray();
        }

        /// <summary>
        /// Note: the where the label was originally anchored to could prove important when resizing the label.
        /// </summary>
        public LabelAnchorPoint AnchorPoint
        {
            get { return anchorPoint; }
            set
            {
                this.ChangeProperty(ref anchorPoint, value, nameof(AnchorPoint));
            }
        }
    }
}
