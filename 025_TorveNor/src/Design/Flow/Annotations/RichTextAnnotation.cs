/*
 * Defines a rectangle annotation that shows rich text, aligned to the centre both horizontally and
 * vertically by default. The constructor clears the background and border brushes it inherits from
 * RectangleAnnotation. The minimum size that the base validation checks is raised from 10 by 10 to
 * 50 by 20.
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
    public sealed class RichTextAnnotation : RectangleAnnotation
    {
        [WritableValue]
        private string richText = "Rich Text Annotation";
        [WritableValue]
		private AnnotationHorizontalAlignment hAlign = AnnotationHorizontalAlignment.Center;
        [WritableValue]
		private AnnotationVerticalAlignment vAlign = AnnotationVerticalAlignment.Center;

        /// <summary>
        /// The base field initialisers have already set "lightgray" and "black", so these lines
        /// replace them with null. Both setters always notify, so two change events are raised
        /// during construction if any handler is attached.
        /// </summary>
        public RichTextAnnotation()
        {
            BackgroundBrush = null;
            BorderBrush = null;
        }

        [DataMember, PropertyClassification(10, "Rich text", new[] { "Display", "Text" }), RichTextInputEditor(true)]
        public string RichText
        {
            get { return richText; }
            set
            {
                // String == compares contents, so assigning equal text raises no notification.
                if (richText == value)
                    return;
                richText = value;
                OnPropertyChanged(nameof(RichText));
            }            
        }

		[DataMember, PropertyClassification(20, "Horizontal alignment", new[] { "Display", "Text" })]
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

		[DataMember, PropertyClassification(30, "Vertical alignment", new[] { "Display", "Text" })]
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

		/// <summary>
		/// Replaces the base value of 10, so a width of 40 now draws the warning "Minimum supported
		/// width is '50'."
		/// </summary>
		[DataMember, PropertyHidden]
        public override double MinDisplayWidth
        {
            get { return 50; }
            set { }
        }

        [DataMember, PropertyHidden]
        public override double MinDisplayHeight
        {
            // The setter discards its value, so the height limit stays at 20.
            get { return 20; }
            set { }
        }
    }
}
