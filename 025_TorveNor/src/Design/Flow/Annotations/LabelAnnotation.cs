/*
 * Defines a text label annotation placed only by a left and top point, with text that starts as
 * "LABEL". Every setter goes through ChangeProperty, and SetBounds moves the label but keeps no
 * size, since the class has no width or height fields.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.TypeProviders;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    [Writable]
    public sealed class LabelAnnotation : FlowAnnotation
    {
        [WritableValue]
        private double locationX;
        [WritableValue]
        private double locationY;

        public LabelAnnotation() { }

        [DataMember]
        [PropertyClassification(10, "Left", new[] { "Settings", "Location" })]
        public double LocationX
        {
            get { return locationX; }
            set
            {
                this.ChangeProperty(ref locationX, value, nameof(LocationX));
            }
        }

        [DataMember]
        [PropertyClassification(20, "Top", new[] { "Settings", "Location" })]
        public double LocationY
        {
            get { return locationY; }
            set
            {
                this.ChangeProperty(ref locationY, value, nameof(LocationY));
            }
        }

        [WritableValue]
        private string text = "LABEL";
        /// <summary>
        /// The order value 5 is lower than the 10 and 20 used by Left and Top.
        /// </summary>
        [DataMember]
        [PropertyClassification(5, "Text", new[] { "Settings" })]
        public string Text
        {
            get { return text; }
            set
            {
                this.ChangeProperty(ref text, value, nameof(Text));
            }
        }

        /// <summary>
        /// Only x and y are used; width and height are dropped. Example: SetBounds(30, 40, 200,
        /// -10) gives LocationX 30 and LocationY 40, and a negative extent is not normalised as it
        /// is in RectangleAnnotation.
        /// </summary>
        public override void SetBounds(double x, double y, double width, double height)
        {
            LocationX = x;
            LocationY = y;
            // no resize this time
        }
    }
}
