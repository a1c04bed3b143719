/*
 * Defines an annotation step that holds a rich-text string next to the plain Text it inherits. It
 * redeclares Text only to add DataMember and PropertyHidden. GetAdditionalData appends a
 * rich-annotation flag and the current RichText to the base step's data.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class RichTextAnnotationStep : BaseAnnotationStepWithDynamicData, IDisplayStep
    {
        [DataMember]
        [PropertyHidden]
        public override string Text
        {
            // Both accessors pass through to the base, so the value is still stored by the base
            // class.
            get { return base.Text; }
            set { base.Text = value; }
        }

        [WritableValue]
        private string richText;

        [RichTextInputEditor(true)]
        [PropertyClassification(-1, "Rich Text", new[] { "Configuration Defaults" })]
        public string RichText
        {
            get { return richText; }
            set
            {
                this.ChangeProperty(ref richText, value, nameof(RichText));
            }
        }

        public override DataPair[] GetAdditionalData()
        {
            // richText has no initial value, so __richText may be added with a null value.
            return (base.GetAdditionalData() ?? new DataPair[] { })
                .ToList()
                .Also(list =>
                {
                    list.Add(new DataPair("__isRichAnnotation", true));
                    list.Add(new DataPair("__richText", RichText));
                })
                .ToArray();
        }
    }
}
