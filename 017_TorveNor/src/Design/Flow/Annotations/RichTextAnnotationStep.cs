/*
 * Defines the flow step for a rich-text annotation, which by default has no shape, a transparent
 * background and a zero-width black border. Its rich text is edited separately from the plain
 * Text. The rich text is passed on through additional data under __richText, alongside a flag
 * marking the step as a rich annotation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|rich_text_label.svg")]
    public class RichTextAnnotationStep : BaseAnnotationStepWithDynamicData, IStepWithDefaultShapeSettings
    {
        [WritableValue]
        private string richText;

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
            }
        };

        /// <summary>
        /// Overridden to hide Text from the property grid while keeping it a DataMember; reads and
        /// writes go straight to the base.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
            }
        }

        [RichTextInputEditor(true)]
        [PropertyClassification(-1, "Rich Text", "Configuration Defaults")]
        public string RichText
        {
            get { return this.richText; }
            set
            {
                this.ChangeProperty(ref this.richText, value);
            }
        }

        public override DataPair[] GetAdditionalData()
        {
	        return new List<DataPair>(base.GetAdditionalData() ?? new DataPair[0]).Also(list =>
	        {
		        list.Add(new DataPair("__isRichAnnotation", true));
		        // Read through the property, which returns the field as it is.
		        list.Add(new DataPair("__richText", this.RichText));
	        }).ToArray();
        }
    }
}
