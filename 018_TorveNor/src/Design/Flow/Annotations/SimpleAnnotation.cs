/*
 * Extends the rectangle annotation with plain text and horizontal and vertical alignment, each
 * raising OnPropertyChanged only when its value changes. It clears the inherited brushes in its
 * constructor the same way the rich text annotation does. It keeps the base minimum size of 10 by
 * 10 for validation.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public sealed class SimpleAnnotation : RectangleAnnotation
    {
        #region private
        [WritableValue]
        private string text = "Simple Annotation";
        [WritableValue]
        private AnnotationHorizontalAlignment hAlign = AnnotationHorizontalAlignment.Center;
        [WritableValue]
        private AnnotationVerticalAlignment vAlign = AnnotationVerticalAlignment.Center;
        #endregion

        #region public
        /// <summary>
        /// The brushes are set to null after the base constructor has applied "LightGray" and
        /// "Black". Because the brush setters do not compare values, both assignments raise
        /// notifications.
        /// </summary>
        public SimpleAnnotation()
            : base()
        {
            this.BackgroundBrush = null;
            this.BorderBrush = null;
        }

        /// <summary>
        /// LongTextPropertyEditor selects a multi-line style editor, and its argument is passed
        /// through as given.
        /// </summary>
        [DataMember]
        [PropertyClassification(10, "Text", "Display", "Text")]
        [TorveNor.Design.Properties.LongTextPropertyEditor(50)]
        public string Text
        {
            get { return text; }
            set
            {
                // String equality compares content, so reassigning the same text is a no-op with
                // no notification.
                if (text == value)
                    return;

                text = value;
                OnPropertyChanged("Text");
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
        #endregion
    }
}
