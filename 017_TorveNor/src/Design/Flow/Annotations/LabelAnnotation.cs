/*
 * Holds a text label placed on a flow at an X/Y point, and exposes its text, position and font
 * attributes as editable, serializable properties. The text and position setters go through
 * ChangeProperty. The font attributes are written out only as two derived strings. Update copies
 * text and position from another LabelAnnotation, and SetBounds moves the label without using the
 * size it is given.
 */
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
	[DataContract]
    [Writable]
	public sealed class LabelAnnotation : FlowAnnotation, IUpdateableAnnotation
    {
        [WritableValue]
        private string text = "LABEL";
        [WritableValue]
        private FlowLabelAttributes textAttributes = null;
		[WritableValue]
        private double locationX;
		[WritableValue]
        private double locationY;

	    [DataMember]
        [PropertyClassification(10, "Left", "Settings", "Location")]
        public double LocationX
        {
            get { return locationX; }
            set
            {
                this.ChangeProperty(ref this.locationX, value, "LocationX");
            }
        }

        [DataMember]
        [PropertyClassification(20, "Top", "Settings", "Location")]
        public double LocationY
        {
            get { return locationY; }
            set
            {
                this.ChangeProperty(ref this.locationY, value, "LocationY");
            }
        }

		[DataMember]
		[PropertyClassification(5, "Text", "Settings")]
		public string Text
        {
            get { return text; }
            set
            {
                this.ChangeProperty(ref this.text, value, "Text");
            }
        }

        /// <summary>
        /// Not a DataMember itself; its serialized form is the two hidden string properties below.
        /// The setter raises the change notice on every assignment, even when the same value is set
        /// again.
        /// </summary>
        [PropertyClassification(15, "Text Attributes", "Settings")]
        public FlowLabelAttributes TextAttributes
        {
            get { return this.textAttributes; }
            set
            {
                this.textAttributes = value;
                this.OnPropertyChanged("TextAttributes");
            }
        }

        [DataMember]
        [PropertyHidden]
        public string TextAttributesString
        {
            // Gives an empty string when no attributes are set. The setter discards what it is
            // given, so reading data back does not rebuild textAttributes from this string.
            get { return this.textAttributes == null ? string.Empty : this.textAttributes.ToString(); }
            set { }
        }


        [DataMember]
        [PropertyHidden]
        public string TextAttributesColor
        {
            // Empty when either the attributes or their LabelColor is null, otherwise the color's
            // ColorName.
            get { return this.textAttributes == null || this.textAttributes.LabelColor == null ? string.Empty : this.textAttributes.LabelColor.ColorName; }
            set { }
        }

        public void Update(FlowAnnotation rawUpdated)
        {
            // Updates from any other annotation type are ignored, and TextAttributes is never
            // copied here.
            if (!(rawUpdated is LabelAnnotation updated))
            {
                return;
            }
            
            this.Text = updated.Text;
            this.LocationX = updated.LocationX;
            this.LocationY = updated.LocationY;
        }

        /// <summary>
        /// Width and height are dropped, because a label is placed only by its left and top
        /// coordinates.
        /// </summary>
        public override void SetBounds(double x, double y, double width, double height)
        {
            this.LocationX = x;
            this.LocationY = y;
        }

        public LabelAnnotation() { }
	}
}
