using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    using System.Runtime.Serialization;
    using TorveNor.Design.ConfigurationStorage;

    /// <summary>
    /// Annotation to draw an arrow on the canvas. Normal annotations allow the user to specify
    /// a position and a size, but this annotation allows specific control over X1, Y1, X2 and Y2.
    /// </summary>
    [DataContract]
    public sealed class ArrowAnnotation : FlowAnnotation
    {
        /// <summary>
        /// The color of the arrow
        /// </summary>
        [WritableValue]
        private string arrowColor;

        /// <summary>
        /// The starting x coordinate of the arrow
        /// </summary>
        [WritableValue]
        private double startX = 0;

        /// <summary>
        /// The starting y coordinate of the arrow
        /// </summary>
        [WritableValue]
        private double startY = 0;

        /// <summary>
        /// The ending x coordinate of the arrow
        /// </summary>
        [WritableValue]
        private double endX = 10;

        /// <summary>
        /// The ending y coordinate of the arrow
        /// </summary>
        [WritableValue]
        private double endY = 10;

        /// <summary>
        /// Constructs a new instance of an arrow annotation
        /// </summary>
        public ArrowAnnotation()
            : base()
        {
        }

        /// <summary>
        /// Gets the color of the arrow.
        /// </summary>
        [DataMember]
        [ColorPickerEditor]
        [PropertyClassification(10, "Arrow color", new[] { "Display" })]
        public string ArrowColor
        {
            get { return this.arrowColor; }
            set { this.arrowColor = value; this.OnPropertyChanged("ArrowColor"); }
        }

        /// <summary>
        /// Gets or sets the starting x coordinate of the arrow.
        /// </summary>
        [PropertyClassification(10, "X", new[] { "Display", "Start Point" })]
        [DataMember]
        public double StartX
        {
            get
            {
                return this.startX;
            }

            set
            {
                // The exact equality check avoids change events when the value is the same. It
                // compares doubles directly, so a NaN value is never equal and always raises the
                // event.
                if (this.startX == value)
                    return;
                this.startX = value;
                this.OnPropertyChanged("StartX");
            }
        }

        /// <summary>
        /// Gets or sets the starting y coordinate of the arrow.
        /// </summary>
        [PropertyClassification(20, "Y", new[] { "Display", "Start Point" })]
        [DataMember]
        public double StartY
        {
            get
            {
                return this.startY;
            }

            set
            {
                if (this.startY == value)
                    return;
                this.startY = value;
                this.OnPropertyChanged("StartY");
            }
        }

        /// <summary>
        /// Gets or sets the ending x coordinate of the arrow.
        /// </summary>
        [PropertyClassification(10, "X", new[] { "Display", "End Point" })]
        [DataMember]
        public double EndX
        {
            get
            {
                return this.endX;
            }

            set
            {
                if (this.endX == value)
                    return;
                this.endX = value;
                this.OnPropertyChanged("EndX");
            }
        }

        /// <summary>
        /// Gets or sets the ending y coordinate of the arrow.
        /// </summary>
        [PropertyClassification(20, "Y", new[] { "Display", "End Point" })]
        [DataMember]
        public double EndY
        {
            get
            {
                return this.endY;
            }

            set
            {
                if (this.endY == value)
                    return;
                this.endY = value;
                this.OnPropertyChanged("EndY");
            }
        }

        /// <summary>
        /// Sets the boundaries of the arrow. X and Y specify the start point of the arrow,
        /// and the end point is X + width, Y + height.
        /// </summary>
        /// <param name="x">Specifies the starting X position of the arrow</param>
        /// <param name="y">Specifies the starting Y position of the arrow</param>
        /// <param name="width">Specifies the width of the arrow</param>
        /// <param name="height">Specifies the height of the arrow</param>
        public override void SetBounds(double x, double y, double width, double height)
        {
            // A negative width or height is kept as is, which lets the arrow point left or up. For
            // example, x=5, y=5, width=-3, height=2 gives an end point of (2,7).
            this.StartX = x;
            this.StartY = y;
            this.EndX = x + width;
            // Each setter raises its own change event, so a move can fire up to four events.
            this.EndY = y + height;
        }
    }
}
