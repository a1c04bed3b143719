/*
 * Defines a rich-text annotation on top of RectangleAnnotation, holding the rich text plus
 * horizontal and vertical alignment. Each of these raises OnPropertyChanged only when its value
 * changes. The constructor clears the inherited background and border brushes, and the minimum
 * display size is fixed at 50 by 20.
 */
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public sealed class RichTextAnnotation : RectangleAnnotation
    {
        [WritableValue]
        string richText = "Rich Text Annotation";
        [WritableValue]
        AnnotationHorizontalAlignment hAlign = AnnotationHorizontalAlignment.Center;
        [WritableValue]
        AnnotationVerticalAlignment vAlign = AnnotationVerticalAlignment.Center;

        public RichTextAnnotation()
        {
            // Both brushes are set to null, so a new instance starts with no background or border
            // brush until one is assigned.
            this.BackgroundBrush = null;
            this.BorderBrush = null;
        }

        [RichTextInputEditor(true)]
        [PropertyClassification(10, "Rich text", "Display", "Text")]
        [DataMember]
        public string RichText
        {
            get { return this.richText; }
            set
            {
                // Plain string equality, so setting the same markup again raises no notification.
                if(this.richText == value) return;
                this.richText = value;
                this.OnPropertyChanged("RichText");
            }
        }

        [PropertyClassification(20, "Horizontal alignment", "Display", "Text")]
        [DataMember]
        public AnnotationHorizontalAlignment HorizontalTextAlignment
        {
            get { return hAlign; }
            set
            {
                if(this.hAlign == value) return;
                this.hAlign = value;
                this.OnPropertyChanged("HorizontalTextAlignment");
            }
        }

        [PropertyClassification(30, "Vertical alignment", "Display", "Text")]
        [DataMember]
        public AnnotationVerticalAlignment VerticalTextAlignment
        {
            get { return this.vAlign; }
            set
            {
                if(this.vAlign == value) return;
                this.vAlign = value;
                this.OnPropertyChanged("VerticalTextAlignment");
            }
        }

        [PropertyHidden]
        [DataMember]
        public override double MinDisplayWidth
        {
            // Fixed regardless of input; the empty setter means a stored value read back through
            // the DataMember is discarded.
            get { return 50; }
            set {  }
        }

        [PropertyHidden]
        [DataMember]
        public override double MinDisplayHeight
        {
            // Same pattern as MinDisplayWidth, with a fixed height of 20.
            get { return 20; }
            set { }
        }
    }
    
}
