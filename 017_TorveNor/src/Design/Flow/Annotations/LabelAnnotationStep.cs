/*
 * Defines the flow step that draws a free-standing label with no shape, a transparent background,
 * a zero-width border and an optional default font. Display data adds foreground and background
 * colors from the step's shape settings when the base data lacks them. Additional data passes the
 * label text, anchor and word-wrap mode on as double-underscore key/value pairs. WordWrap and
 * AnchorPoint are editable properties whose values feed that additional data.
 */
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|label_medium.svg")]
    public class LabelAnnotationStep : BaseAnnotationStepWithDynamicData, IStepWithDefaultShapeSettings, IStepWithAdditionalData, IDataConsumer, IDisplayStep
    {
        [WritableValue]
        private int defaultFontSize;
        [WritableValue]
        private bool defaultFontBold;
        [WritableValue]
        private bool wordWrap;
        [WritableValue]
        private LabelAnchorPoint anchorPoint = LabelAnchorPoint.Center;

        /// <summary>
        /// A defaultFontSize of zero or less leaves the default font unused; see
        /// DefaultShapeSettings.
        /// </summary>
        public LabelAnnotationStep(int defaultFontSize, bool defaultFontBold = false)
        {
            this.defaultFontSize = defaultFontSize;
            this.defaultFontBold = defaultFontBold;
        }

        public LabelAnnotationStep()
        {
        }

        /// <summary>
        /// Built fresh on each read, and the font override depends on defaultFontSize. Created with
        /// (14, true), it yields OverrideFont true with bold FlowLabelAttributes of FontSize 14.
        /// The parameterless constructor leaves the size at 0, so OverrideFont is false and plain
        /// FlowLabelAttributes are supplied.
        /// </summary>
        public FlowStepShapeSettings DefaultShapeSettings => new FlowStepShapeSettings(FlowStep)
        {
            ShapeType = FlowStepShapeType.None,
            ShapeSettings = new FlowStepCustomShapeSettings
            {
                OverrideBackgroundColor = true,
                BackgroundColor = DesignerColor.Transparent,
                OverrideBorderWidth = true,
                BorderWidth = 0,
                OverrideBorderColor = true,
                BorderColor = DesignerColor.Solid("black")
            },
            OverrideFont = this.defaultFontSize > 0,
            FontAttributes = this.defaultFontSize <= 0 ? new FlowLabelAttributes() : new FlowLabelAttributes
            {
                IsBold = this.defaultFontBold,
                FontSize = this.defaultFontSize
            }
        };

        public override DataPair[] GetDisplayData(StepStartData data)
        {
            // A null result from the base is treated as empty so the checks below can run.
            List<DataPair> output = new List<DataPair>(base.GetDisplayData(data) ?? new DataPair[0]);
            // Values already supplied by the base win. foregroundColor is added only when it is
            // absent, the step overrides its font and a LabelColor is set.
            if (output.All(v => v.Name != "foregroundColor") && this.FlowStep?.ShapeSettings?.OverrideFont == true)
            {
                if (this.FlowStep?.ShapeSettings?.FontAttributes?.LabelColor != null)
                {
                    output.Add(new DataPair("foregroundColor",  this.FlowStep?.ShapeSettings?.FontAttributes?.LabelColor));
                }
            }

            // Same rule for backgroundColor, keyed on the custom shape's background override; with
            // DefaultShapeSettings applied this adds the transparent color.
            if (output.All(v => v.Name != "backgroundColor") && FlowStep?.ShapeSettings?.ShapeSettings?.OverrideBackgroundColor == true)
            {
                if (this.FlowStep?.ShapeSettings?.ShapeSettings?.BackgroundColor != null)
                {
                    output.Add(new DataPair("backgroundColor", this.FlowStep?.ShapeSettings?.ShapeSettings?.BackgroundColor));
                }
            }

            return output.ToArray();
        }

        /// <summary>
        /// Whether this property is shown is tied to the value of WordWrap.
        /// </summary>
        [PropertyHiddenByValue(nameof(WordWrap), true, hidden: true)]
        public LabelAnchorPoint AnchorPoint
        {
            get => this.anchorPoint;
            set => this.ChangeProperty(ref this.anchorPoint, value);
        }

        public bool WordWrap
        {
            get => this.wordWrap;
            set => this.ChangeProperty(ref this.wordWrap, value);
        }

        public override DataPair[] GetAdditionalData()
        {
            return new List<DataPair>(base.GetAdditionalData() ?? new DataPair[0]).Also(list =>
            {
                list.Add(new DataPair("__isLabelAnnotation", true));
                list.Add(new DataPair("__shapeLabelOverride", this.Text));
                list.Add(new DataPair("__labelAnchor", this.anchorPoint));
                // The bool is sent as the string "wrap" or "none" rather than as true/false.
                list.Add(new DataPair("__wordWrap", this.wordWrap ? "wrap" : "none"));
            }).ToArray();
        }
    }
}
