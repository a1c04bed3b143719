/*
 * Defines a rectangular annotation with fill, border, corner radius, shadow, position and size.
 * SimpleAnnotation and RichTextAnnotation derive from it, and the KnownType attributes register
 * them with the data-contract serializer. SetBounds turns a rectangle with a possibly negative
 * width or height into a top-left corner and a positive size. GetValidationIssues then checks that
 * size against MinDisplayWidth and MinDisplayHeight, which subclasses override to raise the
 * limits. PropertyHiddenByValue attributes tie the border and shadow settings to the values of
 * IsTransparent, HasBorder and HasShadow.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;
using System.Drawing;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    [ValidationRules]
    [KnownType(typeof(SimpleAnnotation))]
    [KnownType(typeof(RichTextAnnotation))]
    public class RectangleAnnotation: FlowAnnotation, IValidationSource
    {
        [WritableValue]
        private bool isTransparent = false;
        /// <summary>
        /// Colours are kept as colour-name strings, such as "lightgray" and "black" below.
        /// </summary>
        [WritableValue]
        private string backgroundBrush = "lightgray";
        [WritableValue]
        private bool hasBorder = true;
        [WritableValue]
        private string borderBrush = "black";
        [WritableValue]
        private int borderWidth = 1;
        /// <summary>
        /// Default geometry is a 100 by 50 rectangle at the origin, which passes the default 10 by
        /// 10 minimum check.
        /// </summary>
        [WritableValue]
        private double displayX = 0;
        [WritableValue]
        private double displayY = 0;
        [WritableValue]
        private double displayWidth = 100;
        [WritableValue]
        private double displayHeight = 50;
        /// <summary>
        /// Backs CornerRadius despite the different name; it starts at 4.
        /// </summary>
        [WritableValue]
        private double cornerRange = 4;
		[WritableValue]
		private bool hasShadow = false;
        [WritableValue]
		private string shadowColor = "DarkGray";
        [WritableValue]
		private double shadowDepth = 5;

        public RectangleAnnotation() { }

        [DataMember]
        [PropertyClassification(5, "Is Transparent", new[] { "Display" })]
        public bool IsTransparent
        {
            get
            {
                return isTransparent;
            }
            set
            {
                // There is no equality check here, nor in the BackgroundBrush, HasBorder,
                // BorderBrush and BorderWidth setters, so each assignment raises a notification
                // even when the value is unchanged.
                isTransparent = value;
                OnPropertyChanged(nameof(IsTransparent));
            }
        }

        [DataMember, ColorPickerEditor]
        [PropertyClassification(10, "Background", new[] { "Display" })]
        [PropertyHiddenByValue(nameof(IsTransparent), true)]
        public string BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
				backgroundBrush = value;
                OnPropertyChanged(nameof(BackgroundBrush));
            }
        }

		[DataMember]
        [PropertyClassification(15, "Has Border", new[] { "Display" })]
		public bool HasBorder
        {
            get
            {
                return hasBorder;
            }
            set
            {
				hasBorder = value;
                OnPropertyChanged(nameof(HasBorder));
            }
        }

		[DataMember, ColorPickerEditor]
		[PropertyClassification(20, "Border", new[] { "Display" })]
        [PropertyHiddenByValue(nameof(HasBorder), true, false)]
        public string BorderBrush
        {
            get { return borderBrush; }
            set
            {
				borderBrush = value;
                OnPropertyChanged(nameof(BorderBrush));
            }
        }

		[DataMember]
		[PropertyClassification(25, "Border Width", new[] { "Display" })]
        [PropertyHiddenByValue(nameof(HasBorder), true, false)]
        public int BorderWidth
        {
            get { return borderWidth; }
            set
            {
				borderWidth = value;
                OnPropertyChanged(nameof(BorderWidth));
            }
        }

		[DataMember]
		[PropertyClassification(10, "Left", new[] { "Display", "Position" })]
		public double DisplayX
        {
            get { return displayX; }
            set
            {
                // The early return skips a notification for an unchanged value, but NaN never
                // equals itself, so assigning NaN always stores it and notifies.
                if (displayX == value)
                    return;
                displayX = value;
                OnPropertyChanged(nameof(DisplayX));
            }
        }

        [DataMember]
		[PropertyClassification(20, "Top", new[] { "Display", "Position" })]
		public double DisplayY
        {
            get { return displayY; }
            set
            {
                if (displayY == value)
                    return;
                displayY = value;
                OnPropertyChanged(nameof(DisplayY));
            }
        }

		[DataMember]
		[PropertyClassification(10, "Width", new[] { "Display", "Size" })]
		public double DisplayWidth
        {
            get { return displayWidth; }
            set
            {
                if (displayWidth == value)
                    return;
                displayWidth = value;
                OnPropertyChanged(nameof(DisplayWidth));
            }
        }

		[DataMember]
		[PropertyClassification(20, "Height", new[] { "Display", "Size" })]
		public double DisplayHeight
        {
            get { return displayHeight; }
            set
            {
                if (displayHeight == value)
                    return;
                displayHeight = value;
                OnPropertyChanged(nameof(DisplayHeight));
            }
        }

        [DataMember]
		[PropertyClassification(30, "Corner radius", new[] { "Display" })]
		public double CornerRadius
        {
            // Reads and writes cornerRange, which is the field that holds this value.
            get { return cornerRange; }
            set
            {
                if (cornerRange == value)
                    return;
                cornerRange = value;
                OnPropertyChanged(nameof(CornerRadius));
            }            
        }

		[DataMember, PropertyClassification(10, "Has shadow", new[] { "Display", "Shadow" })]
        [PropertyHiddenByValue(nameof(IsTransparent), true)]
        public bool HasShadow
        {
            get
            {
                return hasShadow;
            }
            set
            {
                if (hasShadow == value)
                    return;
                hasShadow = value;
                OnPropertyChanged(nameof(HasShadow));
            }
        }

		[PropertyClassification(20, "Color", new[] { "Display", "Shadow" })]
		[PropertyHiddenByValue(nameof(HasShadow), false)]
        [PropertyHiddenByValue(nameof(IsTransparent), true)]
        [DataMember, ColorPickerEditor]
		public string ShadowColor
        {
            get { return shadowColor; }
            set
            {
                if (shadowColor == value)
                    return;
                shadowColor = value;
                OnPropertyChanged(nameof(ShadowColor));
            }            
        }

		[PropertyClassification(30, "Depth", new[] { "Display", "Shadow" })]
		[PropertyHiddenByValue(nameof(HasShadow), false)]
        [PropertyHiddenByValue(nameof(IsTransparent), true)]
        [DataMember]
		public double ShadowDepth
        {
            get { return shadowDepth; }
            set
            {
                if (shadowDepth == value)
                    return;
                shadowDepth = value;
                OnPropertyChanged(nameof(ShadowDepth));
            }            
        }

		/// <summary>
		/// Fixed at 10 here. The setter discards its value, so assigning or deserializing it
		/// changes nothing, and only an override such as RichTextAnnotation's 50 moves the limit.
		/// </summary>
		[DataMember, PropertyHidden]
        public virtual double MinDisplayWidth
        {
            get
            {
                // returns min required width
                return 10;
            }
            set { }
        }

        [DataMember, PropertyHidden]
        public virtual double MinDisplayHeight
        {
            get
            {
                // returns min required height
                return 10;
            }
            set { }
        }

        /// <summary>
        /// Takes a start corner and a signed extent. Example: SetBounds(100, 80, -40, 30) gives
        /// DisplayX 60, DisplayY 80, width 40 and height 30. A zero width takes the x + width
        /// branch, which still equals x. Each assignment goes through a setter that notifies only
        /// on a real change.
        /// </summary>
        public override void SetBounds(double x, double y, double width, double height)
        {
            DisplayX = width > 0 ? x : x + width;
            DisplayY = height > 0 ? y : y + height;
            DisplayWidth = Math.Abs(width);
            DisplayHeight = Math.Abs(height);
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> ret = new List<ValidationIssue>();
            // NaN is tested separately because NaN < 10 is false. Example: a width of 5 yields a
            // warning reading "Minimum supported width is '10'." bound to DisplayWidth.
            if (double.IsNaN(DisplayWidth) || DisplayWidth < MinDisplayWidth)
                ret.Add(new ValidationIssue(this, $"Minimum supported width is '{MinDisplayWidth}'.", String.Empty, BreakLevel.Warning, nameof(DisplayWidth)));

            if (double.IsNaN(DisplayHeight) || DisplayHeight < MinDisplayHeight)
                ret.Add(new ValidationIssue(this, $"Minimum supported height is '{MinDisplayHeight}'.", String.Empty, BreakLevel.Warning, nameof(DisplayHeight)));

            // An empty array means both sizes meet their minimums.
            return ret.ToArray();
        }
    }
}
