/*
 * Defines a rectangular flow annotation that stores its position, size, colors, corner radius and
 * shadow in fields marked WritableValue. It exposes each of these as a DataMember property,
 * grouped for a property editor by PropertyClassification. Every setter except the two brush
 * setters returns early when the value is unchanged and otherwise raises OnPropertyChanged with
 * its property name. SetBounds turns any dragged rectangle into a positive-size one through those
 * setters. GetValidationIssues then checks the stored size against MinDisplayWidth and
 * MinDisplayHeight, which subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// KnownType lists both subclasses so the data contract serializer can read them wherever a
    /// RectangleAnnotation is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(SimpleAnnotation))]
    [KnownType(typeof(RichTextAnnotation))]
    [ValidationRules]
    public class RectangleAnnotation : FlowAnnotation, IValidationSource
    {
        #region private
        /// <summary>
        /// Brush and shadow colors are kept as color-name strings, and both subclasses replace
        /// these two brushes with null in their constructors.
        /// </summary>
        [WritableValue]
        private string backgroundBrush = "LightGray";
        [WritableValue]
        private string borderBrush = "Black";
        [WritableValue]
        private double displayX = 0;
        [WritableValue]
        private double displayY = 0;
        [WritableValue]
        private double displayWidth = 100;
        [WritableValue]
        private double displayHeight = 50;
        /// <summary>
        /// Despite its name, this field backs the CornerRadius property.
        /// </summary>
        [WritableValue]
        private double cornerRange = 4;
        [WritableValue]
        private bool hasShadow = false;
        [WritableValue]
        private string shadowColor = "DarkGray";
        [WritableValue]
        private double shadowDepth = 5;
        #endregion

        #region public
        public RectangleAnnotation()
            : base()
        {
        }

        [DataMember]
        [PropertyClassification(10, "Background", "Display")]
        [TorveNor.Design.Properties.Attributes.ColorPickerEditor]
        public string BackgroundBrush
        {
            get { return backgroundBrush; }
            // Unlike the other setters, there is no equality check here, so assigning the same
            // value still raises a change notification.
            set 
            { 
                backgroundBrush = value;
                OnPropertyChanged("BackgroundBrush");
            }
        }


        [DataMember]
        [PropertyClassification(20, "Border", "Display")]
        [TorveNor.Design.Properties.Attributes.ColorPickerEditor]
        public string BorderBrush
        {
            get { return borderBrush; }
            set
            {
                borderBrush = value;
                OnPropertyChanged("BorderBrush");
            }
        }

        [DataMember]
        [PropertyClassification(10, "Left", "Display", "Position")]
        public double DisplayX
        {
            get { return displayX; }
            set
            {
                // A NaN value never equals itself, so assigning NaN passes this check and raises a
                // notification every time.
                if (displayX == value)
                    return;
                
                displayX = value;
                OnPropertyChanged("DisplayX");
            }
        }


        [DataMember]
        [PropertyClassification(20, "Top", "Display", "Position")]
        public double DisplayY
        {
            get { return displayY; }
            set
            {
                if (displayY == value)
                    return;
                
                displayY = value;
                OnPropertyChanged("DisplayY");
            }
        }

        [DataMember]
        [PropertyClassification(10, "Width", "Display", "Size")]
        public double DisplayWidth
        {
            get { return displayWidth; }
            set
            {
                if (displayWidth == value)
                    return;
                
                displayWidth = value;
                OnPropertyChanged("DisplayWidth");
            }
        }

        [DataMember]
        [PropertyClassification(20, "Height", "Display", "Size")]
        public double DisplayHeight
        {
            get { return displayHeight; }
            set
            {
                if (displayHeight == value)
                    return;
                
                displayHeight = value;
                OnPropertyChanged("DisplayHeight");
            }
        }

        [DataMember]
        [PropertyClassification(30, "Corner radius", "Display")]
        public double CornerRadius
        {
            get { return cornerRange; }
            set
            {
                if (cornerRange == value)
                    return;

                cornerRange = value;
                OnPropertyChanged("CornerRadius");
            }
        }
        [DataMember]
        [PropertyClassification(10, "Has shadow", "Display", "Shadow")]
        public bool HasShadow
        {
            get { return hasShadow; }
            set
            {
                if (hasShadow == value)
                    return;

                hasShadow = value;
                OnPropertyChanged("HasShadow");
            }
        }
        /// <summary>
        /// Its visibility in the property editor is tied to the HasShadow value through
        /// PropertyHiddenByValue, and DepthShadow below is tied the same way.
        /// </summary>
        [DataMember]
        [PropertyClassification(20, "Color", "Display", "Shadow")]
        [PropertyHiddenByValue("HasShadow", false, true)]
        [TorveNor.Design.Properties.Attributes.ColorPickerEditor]
        public string ShadowColor
        {
            get { return shadowColor; }
            set
            {
                if (shadowColor == value)
                    return;

                shadowColor = value;
                OnPropertyChanged("ShadowColor");
            }
        }
        [DataMember]
        [PropertyClassification(30, "Depth", "Display", "Shadow")]
        [PropertyHiddenByValue("HasShadow", false, true)]
        public double ShadowDepth
        {
            get { return shadowDepth; }
            set
            {
                if (shadowDepth == value)
                    return;

                shadowDepth = value;
                OnPropertyChanged("ShadowDepth");
            }
        }


        /// <summary>
        /// GetValidationIssues reads this fixed minimum of 10. The empty setter throws away any
        /// assigned or deserialized value, so only an override can change it.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public virtual double MinDisplayWidth
        {
            get { return 10; }
            set { }
        }

        [DataMember]
        [PropertyHidden]
        public virtual double MinDisplayHeight
        {
            get { return 10; }
            set { }
        }

        #endregion

        #region FlowAnnotation implementation
        /// <summary>
        /// A negative width or height means the rectangle was given from its opposite corner, so
        /// the origin moves back by that amount. For example, x = 100 and width = -30 gives
        /// DisplayX 70 and DisplayWidth 30. A width of exactly 0 leaves x as it is.
        /// </summary>
        public override void SetBounds(double x, double y, double width, double height)
        {
            DisplayX = (width > 0) ? x : x + width;
            DisplayY = (height > 0) ? y : y + height;
            DisplayWidth = Math.Abs(width);
            DisplayHeight = Math.Abs(height);
        }
        #endregion

        #region Validation
        /// <summary>
        /// Reports size problems as warnings instead of throwing, and returns an empty array when
        /// both dimensions meet their minimums.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> resultList = new List<ValidationIssue>();

            // NaN must be tested on its own because NaN < minimum is false. For example, a width
            // of 8 against a minimum of 10 adds one warning bound to DisplayWidth.
            if (double.IsNaN(DisplayWidth) || DisplayWidth < MinDisplayWidth)
                resultList.Add(new ValidationIssue(this, string.Format("Minimum supported width is '{0}'.", MinDisplayWidth),
                    string.Empty, BreakLevel.Warning, "DisplayWidth"));


            if (double.IsNaN(DisplayHeight) || DisplayHeight < MinDisplayHeight)
                resultList.Add(new ValidationIssue(this, string.Format("Minimum supported height is '{0}'.", MinDisplayHeight),
                    string.Empty, BreakLevel.Warning, "DisplayHeight"));

            // Holds zero, one or two issues, with width always listed before height.
            return resultList.ToArray();
        }

        #endregion
    }
}
