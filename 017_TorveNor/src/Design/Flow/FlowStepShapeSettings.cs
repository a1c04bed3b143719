/*
 * Holds how a flow step is drawn: shape type, colours, optional image and its size and opacity,
 * overall size, and font overrides. It raises PropertyChanged through ChangeProperty. Changing
 * ShapeType applies size and colour defaults, except while deserialising, which BeforeRead and
 * ReadComplete bracket. A step-derived constructor maps a FlowStep's shape and image onto these
 * settings. CheckDefaultShape later rewrites NewSquare shapes that have an image, according to the
 * designer's default step shape setting. GetValidationIssues reports opacity and shape warnings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.Image;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System.Linq;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    [DataContract]
    [CategoryClassification(10, "Shape Settings")]
    [CategoryClassification(20, "Image")]
    [CategoryClassification(20, "Font")]
    public class FlowStepShapeSettings : 
        IValidationSource, INotifyPropertyChanged, IBeforeRead, IReadComplete
    {
        /// <summary>
        /// Backing fields are written through ChangeProperty in the setters, though a few methods
        /// assign them directly, which skips notifications and the ShapeType defaults.
        /// </summary>
        private FlowStepShapeType shapeType;
        private FlowStepWaypointType waypointType;
        private FlowStepCustomShapeSettings shapeSettings;
        private bool hasImage;
        private ImageInfo image;
        private double imageOpacity;
        private int imageWidth;
        private int imageHeight;

        /// <summary>
        /// Null means no explicit shape size. Only the Image shape path and CheckDefaultShape set
        /// them, to 74.
        /// </summary>
        private int? width;
        private int? height;

        private bool overrideFont;
        private FlowLabelAttributes fontAttributes;

        /// <summary>
        /// Set true by BeforeRead and false by ReadComplete. While true, the ShapeType setter
        /// stores the value without applying defaults, so the sizes being read are not overwritten.
        /// </summary>
        private bool isDeserializing;

        /// <summary>
        /// Builds a fresh instance with the default constructor, then copies this object's
        /// properties onto it with DataUtilities.CopyProperties.
        /// </summary>
        public FlowStepShapeSettings Clone()
        {
            FlowStepShapeSettings newFlowStepSettings = new FlowStepShapeSettings();
            

            DataUtilities.CopyProperties(this, newFlowStepSettings, true, false, new Dictionary<string, string>(), new string[0]);

            return newFlowStepSettings;
        }

        #region Default Shape Handling

        static Log log = new Log(typeof(FlowStepShapeSettings));
        /// <summary>
        /// Holds the designer's default step shape so that DesignerSettings is read only once per
        /// thread. A later change to the setting is not seen on a thread that has already stored
        /// it.
        /// </summary>
        private static ThreadVariable<object> defaultShapeType = new ThreadVariable<object>("default_shape_type");

        /// <summary>
        /// Acts only on NewSquare shapes that already have an Image; any other shape returns
        /// unchanged. The Box setting leaves the shape as it is.
        /// </summary>
        public void CheckDefaultShape()
        {
            if (shapeType == FlowStepShapeType.NewSquare && Image != null)
            {
                DefaultStepShape shape = DefaultStepShape.Box;

                if (defaultShapeType.Value == null)
                {
                    shape = DesignerSettings.Instance.DefaultStepShape;
                    defaultShapeType.Value = shape; // Cache it per thrad
                }
                else
                {
                    shape = (DefaultStepShape) defaultShapeType.Value;
                }

                // Support we allow the image to change to a white version if it is has one
                if(shape == DefaultStepShape.DarkIcon && Image.ImageId != null && Image.ImageId.EndsWith(".svg") && 
                    HasStoredImage(Image.ImageId.Replace(".svg", "_white.svg"))){

                    // Setting ShapeType through the setter first applies the Image defaults: a 74
                    // by 74 shape, a 62 by 62 image, and a fixed background colour, border colour
                    // and border width of 1. The lines below then replace the image id, the
                    // background, the border width (now 0) and the border colour. For example,
                    // "step.svg" becomes "step_white.svg".
                    this.ShapeType = FlowStepShapeType.Image;
                    this.Width = 74;
                    this.Height = 74;
                    // The existing ImageInfo is changed in place, so no PropertyChanged is raised
                    // for Image.
                    this.Image.ImageId = Image.ImageId.Replace(".svg", "_white.svg");
                    this.ShapeSettings.BackgroundColor = new DesignerColor()
                    {
                        ColorName = "#467dd6"
                    };
                    ShapeSettings.BorderWidth = 0;
                    ShapeSettings.BorderColor = new DesignerColor()
                    {
                        ColorName = "transparent"
                    };
                }
                else if (shape == DefaultStepShape.Icon || shape == DefaultStepShape.DarkIcon)
                {
                    // Icon, and DarkIcon when no white variant is stored, turn the step into a 74
                    // by 74 Image shape. The setter's Image colours are kept.
                    this.ShapeType = FlowStepShapeType.Image;
                    this.Width = 74;
                    this.Height = 74;
                }
                else if (shape == DefaultStepShape.NoIconBox)
                {
                    // Writes the field directly, so the ShapeType setter's image defaults and
                    // change notifications do not run. Only HasImage raises an event here.
                    this.shapeType = FlowStepShapeType.Square;
                    this.HasImage = false;
                }
                else if (shape == DefaultStepShape.BoxWithLargeIcon)
                {
                    this.shapeType = FlowStepShapeType.Square;
                    this.ImageWidth = 48;
                    this.ImageHeight = 48;
                    // The opacity is assigned to the field, so no ImageOpacity change event is
                    // raised. The two image sizes go through their setters.
                    this.imageOpacity = 80;
                }
            }
        }

        /// <summary>
        /// Shared by all instances and keyed by image id. It stores the boolean result of each
        /// stored-image lookup, so repeated checks within the cache's time span do not query
        /// ImageService.
        /// </summary>
        private static TimeBoundCache<string, object> imageLookupCache = new TimeBoundCache<string, object>(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));

        /// <summary>
        /// A cached null counts as not yet looked up. A lookup failure is logged and cached as
        /// false, so the check never throws to its caller.
        /// </summary>
        private bool HasStoredImage(string imageId)
        {
            object cachedValue = imageLookupCache[imageId];
            if (cachedValue != null) { return (bool)cachedValue; }

            // cache doesn't exist, lets try and create it
            try
            {
                // The image service is queried under a SystemUserContext. An image counts as
                // present when a non-null stored image comes back.
                imageLookupCache[imageId] = ImageService.Instance.GetStoredImageById(new SystemUserContext(), imageId) != null;
            }
            catch (Exception ex)
            {
                log.Exception(ex, "Error testing if stored image '{0}' exists.", imageId ?? "n/a");
                imageLookupCache[imageId] = false;
            }

            // The result is read back from the cache that was just written rather than from a
            // local variable.
            return (bool)imageLookupCache[imageId];
        }
        #endregion

        /// <summary>
        /// Initializes a new shape settings object.
        /// </summary>
        public FlowStepShapeSettings()
        {
            // New settings start as a Square with no image, a 48 by 48 image area at full opacity,
            // and no explicit shape size.
            this.shapeType = FlowStepShapeType.Square;
            this.shapeSettings = new FlowStepCustomShapeSettings();
            this.hasImage = false;
            this.imageWidth = 48;
            this.imageHeight = 48;
            this.imageOpacity = 100.0;
        }

        /// <summary>
        /// Runs the default constructor first, then maps the step onto the settings. A null step
        /// leaves all the defaults in place.
        /// </summary>
        internal FlowStepShapeSettings(FlowStep step) : this()
        {
            if (step == null)
            {
                return;
            }

            // ShapeType
            switch (step.ShapeType)
            {
                // The shape is set through the ShapeType setter. Because isDeserializing is false
                // on a new object, the setter's defaults apply. Start and End become a Waypoint,
                // which gets no size defaults.
                case StepShapeType.Start:
                case StepShapeType.End:
                    this.ShapeType = FlowStepShapeType.Waypoint;
                    break;
                
                case StepShapeType.Decision:
                    this.ShapeType = FlowStepShapeType.Diamond;
                    break;
                
                case StepShapeType.Branch:
                    this.ShapeType = FlowStepShapeType.TriangleLeft;
                    break;
                
                case StepShapeType.Merge:
                    this.ShapeType = FlowStepShapeType.TriangleRight;
                    break;

                case StepShapeType.Action:
                case StepShapeType.LinkedFlow:
                default:
                    // NewSquare differs from the initial Square, so the setter applies a 24 by 24
                    // image at opacity 60. An override image below then raises the opacity to 100.
                    this.ShapeType = FlowStepShapeType.NewSquare;
                    break;
            }

            // Image
            if (step.HasOverrideSVGImage)
            {
                // An override SVG becomes a stored-image reference. HasImage still reads false if
                // the chosen shape cannot have an image.
                this.HasImage = true;
                this.Image = new ImageInfo
                {
                    ImageType = ImageInfoType.StoredImage,
                    ImageId = step.OverrideSVGImage
                };
                if(step.ShapeType == StepShapeType.Start || step.ShapeType == StepShapeType.End)
                {
                    // Start and End steps get a 30 by 30 image. Their opacity stays at the
                    // constructor's 100, because the Waypoint shape applies no image defaults.
                    this.ImageWidth = this.ImageHeight = 30;
                }
                else
                {
                    this.ImageHeight = 24;
                    this.ImageWidth = 24;
                    this.ImageOpacity = 100;
                }
            }

            // Colors
            if (step.OverrideColor != null)
            {
                // An explicit step colour takes precedence. Otherwise only Start and End steps get
                // fixed solid background colours, and all other steps keep the default.
                this.ShapeSettings.BackgroundColor = step.OverrideColor;
            }
            else if (step.ShapeType == StepShapeType.Start)
            {
                this.ShapeSettings.BackgroundColor = new DesignerColor()
                {
                    Type = ThemeGradientType.SolidColor,
                    ColorName = "#bfe57c"
                };
            }
            else if (step.ShapeType == StepShapeType.End)
            {
                this.ShapeSettings.BackgroundColor = new DesignerColor()
                {
                    Type = ThemeGradientType.SolidColor,
                    ColorName = "#e67c7c"
                };
            }
        }

        #region Properties

        [DataMember]
        [PropertyClassification(10, "Shape Type", "Shape Settings")]
        public FlowStepShapeType ShapeType
        {
            get
            {
                return this.shapeType;
            }
            set
            {
                // ChangeProperty returns false when the value is unchanged, so the defaults below
                // run only on a real change. It also signals CanHaveImage and HasImage, because
                // both are derived from the shape type.
                if (this.ChangeProperty(ref this.shapeType, value,
                    nameof(ShapeType), nameof(CanHaveImage), nameof(HasImage)))
                {
                    // During deserialisation the shape is stored without touching sizes or
                    // colours, which are restored from the data themselves.
                    if (isDeserializing)
                    {
                        return;
                    }

                    // Shape types not listed here, such as Waypoint or Form, change no other
                    // setting.
                    if (value == FlowStepShapeType.NewSquare
                        || value == FlowStepShapeType.Diamond)
                    {
                        this.ImageHeight = 24;
                        this.ImageWidth = 24;
                        this.ImageOpacity = 60;
                    }
                    else if (value == FlowStepShapeType.Square)
                    {
                        this.ImageWidth = 62;
                        this.ImageHeight = 62;
                        this.ImageOpacity = 100;
                    }
                    else if (value == FlowStepShapeType.Image)
                    {
                        // The Image shape fixes the whole shape at 74 by 74 with a 62 by 62 image.
                        // Its colours and border are written to the shape settings object, which
                        // raises no PropertyChanged on this class.
                        this.Width = 74;
                        this.Height = 74;
                        this.ImageWidth = 62;
                        this.ImageHeight = 62;
                        this.ImageOpacity = 100;
                        this.shapeSettings.BackgroundColor = new DesignerColor()
                        {
                            ColorName = "#4998cc"
                        };
                        this.shapeSettings.BorderColor = new DesignerColor()
                        {
                            ColorName = "#4998cc"
                        };
                        this.shapeSettings.BorderWidth = 1;
                    }
                }
            }
        }

        [DataMember]
        [PropertyClassification(15, "Waypoint Type", "Shape Settings")]
        [PropertyHiddenByValue(nameof(ShapeType), FlowStepShapeType.Waypoint, false)]
        public FlowStepWaypointType WaypointType
        {
            get
            {
                return this.waypointType;
            }
            set
            {
                this.ChangeProperty(ref this.waypointType, value, nameof(WaypointType));
            }
        }

        /// <summary>
        /// The nested settings object is replaced as a whole here. Changes made inside it do not
        /// raise this class's PropertyChanged.
        /// </summary>
        [DataMember]
        [EmbeddedEditor(true)]
        [PropertyClassification(20, "Shape Settings", "Shape Settings", "Shape Settings")]
        public FlowStepCustomShapeSettings ShapeSettings
        {
            get
            {
                return this.shapeSettings;
            }
            set
            {
                this.ChangeProperty(ref this.shapeSettings, value, nameof(ShapeSettings));
            }
        }

        [PropertyHidden]
        public bool CanHaveImage
        {
            get
            {
                // The list includes the enum's zero value through default(FlowStepShapeType). Any
                // shape not listed, such as Waypoint or the triangles, cannot show an image.
                return shapeType == default(FlowStepShapeType)
                    || shapeType == FlowStepShapeType.Diamond
                    || shapeType == FlowStepShapeType.Flow
                    || shapeType == FlowStepShapeType.Form
                    || shapeType == FlowStepShapeType.Task
                    || shapeType == FlowStepShapeType.Page
                    || shapeType == FlowStepShapeType.Image
                    || shapeType == FlowStepShapeType.RuleSet
                    || shapeType == FlowStepShapeType.Square
                    || shapeType == FlowStepShapeType.NewSquare
                    || shapeType == FlowStepShapeType.DMNBusinessKnowledge
                    || shapeType == FlowStepShapeType.DMNDecision
                    || shapeType == FlowStepShapeType.DMNInputData
                    || shapeType == FlowStepShapeType.DMNKnowledgeSource
                    || shapeType == FlowStepShapeType.SimpleFlowShape;
            }
        }

        [DataMember]
        [PropertyClassification(5, "Has Image", "Image")]
        [PropertyHiddenByValue(nameof(CanHaveImage), true, false)]
        public bool HasImage
        {
            get
            {
                // The stored flag survives a switch to a shape that cannot have an image. For
                // example, a flag set true on a Square reads false after changing to Waypoint and
                // true again after changing back.
                return this.CanHaveImage && this.hasImage;
            }
            set
            {
                this.ChangeProperty(ref this.hasImage, value, nameof(HasImage));
            }
        }

        [DataMember]
        [PropertyClassification(10, "Image", "Image")]
        [PropertyHiddenByValue(nameof(HasImage), true, false)]
        public ImageInfo Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.ChangeProperty(ref this.image, value, nameof(Image));
            }
        }

        [DataMember]
        [PropertyClassification(15, "Image Opacity", "Image")]
        [PropertyHiddenByValue(nameof(HasImage), true, false)]
        public double ImageOpacity
        {
            get
            {
                return this.imageOpacity;
            }
            set
            {
                this.ChangeProperty(ref this.imageOpacity, value, nameof(ImageOpacity));
            }
        }

        [DataMember]
        [PropertyClassification(20, "Width", "Image")]
        [PropertyHiddenByValue(nameof(HasImage), true, false)]
        public int ImageWidth
        {
            get
            {
                return this.imageWidth;
            }
            set
            {
                this.ChangeProperty(ref this.imageWidth, value, nameof(ImageWidth));
            }
        }

        [DataMember]
        [PropertyClassification(30, "Height", "Image")]
        [PropertyHiddenByValue(nameof(HasImage), true, false)]
        public int ImageHeight
        {
            get
            {
                return this.imageHeight;
            }
            set
            {
                this.ChangeProperty(ref this.imageHeight, value, nameof(ImageHeight));
            }
        }

        [DataMember]
        [PropertyHidden]
        public int? Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.ChangeProperty(ref this.width, value, nameof(Width));
            }
        }

        [DataMember]
        [PropertyHidden]
        public int? Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.ChangeProperty(ref this.height, value, nameof(Height));
            }
        }

        [DataMember]
        [PropertyClassification(10, "Override Font Attributes", "Font")]
        public bool OverrideFont
        {
            get
            {
                return this.overrideFont;
            }
            set
            {
                this.ChangeProperty(ref this.overrideFont, value, 
                    nameof(OverrideFont), nameof(FontAttributesInfo));
            }
        }

        [DataMember]
        [PropertyClassification(20, "Font Attributes", "Font")]
        [PropertyHiddenByValue(nameof(OverrideFont), false, true)]
        public FlowLabelAttributes FontAttributes
        {
            // Returns a new FlowLabelAttributes built from the stored one, not the stored object,
            // so changes to the returned object take effect only if it is assigned back.
            get
            {
                if (this.fontAttributes == null)
                {
                    return null;
                }

                return new FlowLabelAttributes(this.fontAttributes);
            }
            set
            {
                this.ChangeProperty(ref this.fontAttributes, value, 
                    nameof(FontAttributes), nameof(FontAttributesInfo));
            }
        }

        [DataMember]
        [PropertyHidden]
        public string FontAttributesInfo
        {
            get
            {
                // Derived text that is null unless the font is overridden. The empty setter lets
                // it round-trip through serialisation while discarding whatever is read.
                if (!this.OverrideFont)
                {
                    return null;
                }
                return this.FontAttributes?.ToString();
            }
            set { }
        }

        [DataMember]
        [PropertyHidden]
        public string FontColorInfo
        {
            get
            {
                // Like FontAttributesInfo, this is null without a font override and also null when
                // no label colour is set. Values read from serialised data are ignored.
                if (!this.OverrideFont) { return null; }

                return this.FontAttributes?.LabelColor?.ColorName;
            }
            set { }
        }

        #endregion

        public override string ToString()
        {
            // Shows the shape type's name in brackets, for example "[Diamond]".
            return string.Format("[{0}]", StringUtils.GetEnumName(this.ShapeType));
        }

        #region IReadComplete Members
        
        public void ReadComplete()
        {
            // Ends the deserialisation window opened by BeforeRead. If it is never called, later
            // ShapeType changes keep skipping their defaults.
            isDeserializing = false;
        }
        
        #endregion

        #region IBeforeRead Members
        
        public void BeforeRead()
        {
            isDeserializing = true;
        }

        #endregion


        #region IValidationSource Members

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // The opacity checks apply only while HasImage is true. Values below 0 or above 100
            // give warnings, not errors.
            if (this.HasImage && this.ImageOpacity < 0.0)
            {
                issues.Add(new ValidationIssue(this,
                    "An opacity below 0 will be treated as 0.",
                    string.Empty, BreakLevel.Warning, "ImageOpacity"));
            }
            else if (this.HasImage && this.ImageOpacity > 100.0)
            {
                issues.Add(new ValidationIssue(this,
                    "An opacity above 100 will be treated as 100.",
                    string.Empty, BreakLevel.Warning, "ImageOpacity"));
            }

            // The shape settings do not know the step's kind, so the triangle shapes always raise
            // a warning, whichever step uses them.
            if (this.ShapeType == FlowStepShapeType.TriangleLeft)
            {
                issues.Add(new ValidationIssue(this,
                    "'Branch' shape should only be used for Branch steps.",
                    string.Empty, BreakLevel.Warning, "ShapeType"));
            }
            else if (this.ShapeType == FlowStepShapeType.TriangleRight)
            {
                issues.Add(new ValidationIssue(this,
                    "'Merge' shape should only be used for Merge steps.",
                    string.Empty, BreakLevel.Warning, "ShapeType"));
            }

            return issues.ToArray();
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for a single name with no value comparison, unlike
        /// ChangeProperty.
        /// </summary>
        internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
        {
            // The comparison uses object.Equals, so two separate reference-type objects count as
            // equal only if their Equals says so. Nothing is assigned or raised when they are
            // equal.
            if (object.Equals(property, value)) { return false; }

            property = value;

            // One event is raised for each name, in the order given. This lets a setter also
            // announce the derived properties that depend on it.
            if (this.PropertyChanged != null
                && propertyNames != null && propertyNames.Length > 0)
            {
                foreach (string propertyName in propertyNames)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            // True tells the caller the value actually changed. The ShapeType setter relies on
            // this before applying its defaults.
            return true;
        }

        #endregion
    }
}
