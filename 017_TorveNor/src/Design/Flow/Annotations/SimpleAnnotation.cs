/*
 * A rectangle annotation that carries a text string plus horizontal and vertical text alignment.
 * Each is exposed as a data-contract property that raises a change notification only when its
 * value actually changes. A new instance starts with "Simple Annotation", centred both ways, with
 * both inherited brushes cleared.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public sealed class SimpleAnnotation : RectangleAnnotation
    {
        #region Private Fields

        [WritableValue]
        private string text = "Simple Annotation";

        [WritableValue]
        private AnnotationHorizontalAlignment hAlign = AnnotationHorizontalAlignment.Center;

        [WritableValue]
        private AnnotationVerticalAlignment vAlign = AnnotationVerticalAlignment.Center;

        #endregion

        public SimpleAnnotation()
        {
            // Sets both inherited brushes to null at construction, so a new instance has no
            // background or border brush until one is assigned.
            BackgroundBrush = null; 
            BorderBrush = null;
        }

        #region Text

        [PropertyClassification(10, "Text", new String[] { "Display", "Text" })]
        [LongTextPropertyEditor(50)]
        [DataMember]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                // Returning early on an equal value stops OnPropertyChanged firing for no-op
                // assignments. String == compares contents, so assigning an equal string, or null
                // over null, raises nothing.
                if (text == value)
                {
                    return;
                }

                text = value;
                OnPropertyChanged("Text");
            }
        }

        #endregion

        #region Horizontal Text Alignment    

        [PropertyClassification(20, "Horizontal alignment", new[] { "Display", "Text" })]
        [DataMember]
        public AnnotationHorizontalAlignment HorizontalTextAlignment
        {
            get
            {
                return hAlign;
            }
            set
            {
                // The same equality guard as Text, here comparing enum values, so re-setting the
                // current alignment raises no notification.
                if (hAlign == value)
                {
                    return;
                }

                hAlign = value;
                OnPropertyChanged("HorizontalTextAlignment");
            }
        }

        #endregion

        #region Vertical Text Alignment

        [PropertyClassification(30, "Vertical alignment", new[] { "Display", "Text" })]
        [DataMember]
        public AnnotationVerticalAlignment VerticalTextAlignment
        {
            get
            {
                return vAlign;
            }
            set
            {
                // The same guard as the horizontal alignment, for the vertical value.
                if (vAlign == value)
                {
                    return;
                }

                vAlign = value;
                OnPropertyChanged("VerticalTextAlignment");
            }
        }

        #endregion       
    }
}
