/*
 * Holds an arrow annotation's colour and its start and end points as serializable values, and
 * raises a change notification through the base class when they are set. SetBounds turns a
 * bounding rectangle into the two points, so the end point is the start plus the width and the
 * height. The setters accept any double, so a negative width or height puts the end point before
 * the start.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Utilities;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public sealed class ArrowAnnotation : FlowAnnotation
    {
        /// <summary>
        /// Colour text edited through the colour picker; it has no default and stays null until it
        /// is set.
        /// </summary>
        [WritableValue]
        string arrowColor;        
        [WritableValue]
        private double startX;
        [WritableValue]
        private double startY;
        /// <summary>
        /// With the start at (0, 0), the default end of (10, 10) gives a new arrow a non-zero
        /// length before any bounds are applied.
        /// </summary>
        [WritableValue]
        private double endX = 10;
        [WritableValue]
        private double endY = 10;

        public ArrowAnnotation() : base()
        {

        }

        [DataMember]
        [ColorPickerEditor(true)]
        [PropertyClassification(10, "Arrow color", new string[] { "Display" })]
        public string ArrowColor
        {
            get
            {
                return arrowColor;
            }
            // Unlike the coordinate setters, this raises ArrowColor on every set, even when the
            // value is unchanged.
            set
            {
                this.arrowColor = value;
                this.OnPropertyChanged("ArrowColor");
            }
        }

        [PropertyClassification(10, "X", new string[] { "Display", "Start Point" })]
        [DataMember]
        public double StartX
        {
            get
            {
                return startX;
            }
            set
            {
                // The comparison means an unchanged coordinate raises no notification.
                if ( startX != value )
                {
                    startX = value;
                    OnPropertyChanged("StartX");
                }
            }
        }

        [PropertyClassification(20, "Y", new string[] { "Display", "Start Point" })]
        [DataMember]
        public double StartY
        {
            get
            {
                return startY;
            }
            set
            {
                if ( startY != value )
                {
                    startY = value;
                    OnPropertyChanged("StartY");
                }
            }
        }

        [PropertyClassification(10, "X", new string[] { "Display", "End Point" })]
        [DataMember]
        public double EndX
        {
            get
            {
                return endX;
            }
            set
            {
                if ( endX != value )
                {
                    endX = value;
                    OnPropertyChanged("EndX");
                }
            }
        }

        [PropertyClassification(20, "Y", new string[] { "Display", "End Point" })]
        [DataMember]
        public double EndY
        {
            get
            {
                return endY;
            }
            set
            {
                if ( endY != value )
                {
                    endY = value;
                    OnPropertyChanged("EndY");
                }
            }
        }

        /// <summary>
        /// Example: SetBounds(5, 8, 20, -4) gives a start of (5, 8) and an end of (25, 4). Each
        /// assignment goes through its property, so only coordinates that actually change raise a
        /// notification.
        /// </summary>
        public override void SetBounds(double x, double y, double width, double height)
        {
            StartX = x;
            StartY = y;
            EndX = x + width;
            EndY = y + height;
        }
    }
}
