/*
 * Defines a rectangle annotation showing plain text, "Simple Annotation" by default, centred both
 * horizontally and vertically. It keeps RectangleAnnotation's 10 by 10 minimum size, and its
 * constructor clears the inherited brushes.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.TypeProviders;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public sealed class SimpleAnnotation : RectangleAnnotation
    {
        [WritableValue]
        private string text = "Simple Annotation";
        [WritableValue]
		private AnnotationHorizontalAlignment hAlign = AnnotationHorizontalAlignment.Center;
        [WritableValue]
		private AnnotationVerticalAlignment vAlign = AnnotationVerticalAlignment.Center;

        /// <summary>
        /// This runs after the base initialisers, so the "lightgray" background and "black" border
        /// become null. Each setter always raises a notification.
        /// </summary>
        public SimpleAnnotation()
        {
            BackgroundBrush = null;
            BorderBrush = null;
        }

        [DataMember]
		[PropertyClassification(10, "Text", new[] { "Display", "Text" })]
		[LongTextPropertyEditor(50)]
        public string Text
        {
            get { return text; }
            set
            {
                // String == compares contents, so reassigning equal text is a no-op. The alignment
                // setters below behave the same way for equal enum values.
                if (text == value)
                    return;
                text = value;
                OnPropertyChanged(nameof(Text));
            }            
        }

		[DataMember]
		[PropertyClassification(20, "Horizontal alignment", new[] { "Display", "Text" })]
		public AnnotationHorizontalAlignment HorizontalTextAlignment
        {
            get { return hAlign; }
            set
            {
                if (hAlign == value)
                    return;
                hAlign = value;
                OnPropertyChanged(nameof(HorizontalTextAlignment));
            }            
        }

		[DataMember]
		[PropertyClassification(30, "Vertical alignment", new[] { "Display", "Text" })]
		public AnnotationVerticalAlignment VerticalTextAlignment
        {
            get { return vAlign; }
            set
            {
                if (vAlign == value)
                    return;
                vAlign = value;
                OnPropertyChanged(nameof(VerticalTextAlignment));
            }            
        }
    }
}
