/*
 * Extends the rectangle annotation with a rich text body and horizontal and vertical text
 * alignment. Each is kept in a WritableValue field and exposed as a DataMember property that
 * raises OnPropertyChanged only when its value changes. The constructor clears the inherited
 * background and border brushes. The class also raises the minimum size that the inherited
 * GetValidationIssues enforces to 50 by 20.
 */
using System.Resources;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public sealed class RichTextAnnotation : RectangleAnnotation
    {
        #region private
        [WritableValue]
        private string richText = "Rich Text Annotation";
        [WritableValue]
        private AnnotationHorizontalAlignment hAlign = AnnotationHorizontalAlignment.Center;
        [WritableValue]
        private AnnotationVerticalAlignment vAlign = AnnotationVerticalAlignment.Center;
        #endregion

        #region public
        /// <summary>
        /// The base constructor runs first and leaves the initializer colors in place. These
        /// assignments then replace them with null, and because the brush setters do no equality
        /// check, each one raises a change notification during construction.
        /// </summary>
        public RichTextAnnotation()
            : base()
        {
            this.BackgroundBrush = null;
            this.BorderBrush = null;
        }

        /// <summary>
        /// The RichTextInputEditor attribute selects the editor used for this text in the property
        /// grid.
        /// </summary>
        [DataMember]
        [PropertyClassification(10, "Rich text", "Display", "Text")]
        [TorveNor.Design.Properties.Attributes.RichTextInputEditor(true)]
        public string RichText
        {
            get { return richText; }
            set
            {
                // Strings are compared by content, so assigning identical text raises no
                // notification.
                if (richText == value)
                    return;

                richText = value;

                OnPropertyChanged("RichText");
            }
        }

        [DataMember]
        [PropertyClassification(20, "Horizontal alignment", "Display", "Text")]
        public AnnotationHorizontalAlignment HorizontalTextAlignment
        {
            get { return hAlign; }
            set
            {
                if (hAlign == value)
                    return;

                hAlign = value;
                OnPropertyChanged("HorizontalTextAlignment");
            }
        }
        [DataMember]
        [PropertyClassification(30, "Vertical alignment", "Display", "Text")]
        public AnnotationVerticalAlignment VerticalTextAlignment
        {
            get { return vAlign; }
            set
            {
                if (vAlign == value)
                    return;

                vAlign = value;
                OnPropertyChanged("VerticalTextAlignment");
            }
        }

        /// <summary>
        /// The inherited GetValidationIssues calls this override. As a result, a width of 40 that
        /// the base minimum of 10 would accept produces the warning "Minimum supported width is
        /// '50'." here.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public override double MinDisplayWidth
        {
            get { return 50; }
            set { }
        }

        [DataMember]
        [PropertyHidden]
        public override double MinDisplayHeight
        {
            // Like the width minimum, this value is fixed, and assigning or deserializing a value
            // has no effect.
            get { return 20; }
            set { }
        }
        #endregion
    }
}
