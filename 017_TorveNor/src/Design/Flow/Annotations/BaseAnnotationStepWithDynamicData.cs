/*
 * Decides which named input values a display step requests and turns the values supplied at run
 * time into display key/value pairs. Switches marked [WritableValue] choose the inputs: InputData
 * lists one DataDescription per enabled switch, and GetDisplayData reads values under the same
 * names from StepStartData. Every rule property setter raises its own change and then "InputData",
 * so listeners re-read the input list after any rule edit. The name strings in InputData and
 * GetDisplayData must match exactly; renaming one without the other makes the lookup miss.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// Text mirrors the flow step's Name, while the rule switches and their colors and images shape
    /// both the requested inputs and the display pairs.
    /// </summary>
    public class BaseAnnotationStepWithDynamicData : BaseAnnotationStep, IDisplayStep
    {
        /// <summary>
        /// When true, a string input named by TEXT_DATA_NAME is requested and passed on as the
        /// "text" display pair.
        /// </summary>
        [WritableValue]
        private bool labelFromData = false;

        [WritableValue]
        private bool highlightFromData = false;

        [WritableValue]
        private bool hiddenFromData = false;

        /// <summary>
        /// Each color rule pairs this on/off switch with a foreground and a background color that
        /// are emitted when the rule's boolean input is true.
        /// </summary>
        [WritableValue]
        private bool _colorRule1 = false;

        /// <summary>
        /// Has no initializer, so it starts at DesignerColor's default, while the background field
        /// below starts at DesignerColor.Transparent.
        /// </summary>
        [WritableValue]
        private DesignerColor _foregroundColorRule1;

        [WritableValue]
        private DesignerColor _backgroundColorRule1 = DesignerColor.Transparent;

        [WritableValue]
        private bool _colorRule2 = false;

        [WritableValue]
        private DesignerColor _foregroundColorRule2;

        [WritableValue]
        private DesignerColor _backgroundColorRule2 = DesignerColor.Transparent;

        [WritableValue]
        private bool _colorRule3 = false;

        [WritableValue]
        private DesignerColor _foregroundColorRule3;

        [WritableValue]
        private DesignerColor _backgroundColorRule3 = DesignerColor.Transparent;

        /// <summary>
        /// Image rules work like the color rules, each with a stored ImageInfo emitted as "image"
        /// when its input is true.
        /// </summary>
        [WritableValue]
        private bool _imageRule1 = false;

        /// <summary>
        /// Starts null, so a rule that fires before an image is chosen emits an "image" pair whose
        /// value is null.
        /// </summary>
        [WritableValue]
        private ImageInfo _image1 = null;

        [WritableValue]
        private bool _imageRule2 = false;

        [WritableValue]
        private ImageInfo _image2 = null;

        [WritableValue]
        private bool _imageRule3 = false;

        [WritableValue]
        private ImageInfo _image3 = null;

        /// <summary>
        /// When true, the image comes from the "DynamicImage" input value rather than from a stored
        /// ImageInfo. It is used only when no fixed image rule fires.
        /// </summary>
        [WritableValue]
        private bool dynamicImage = false;

        /// <summary>
        /// Text reads FlowStep.Name, so a Name change on the flow step is re-raised as a Text
        /// change for anything bound to Text. The base handler runs first.
        /// </summary>
        protected override void OnFlowStepOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnFlowStepOnPropertyChanged(sender, args);
            if (args.PropertyName == "Name")
            {
                OnPropertyChanged("Text");
            }
        }

        [BooleanPropertyHidden("IsDiagramTile", false)]
        [DataMember]
        [PropertyClassification(-1, "Text", new string[] { "Configuration Defaults" })] 
        public virtual string Text
        {
            get
            {
                // Null when no FlowStep is attached yet.
                return FlowStep?.Name;
            }
            set
            {
                // With a FlowStep the name is written through to it. Otherwise it is kept in the
                // inherited flowStepName field. No Text notification is raised here, so with a
                // FlowStep one follows only if the step reports its Name change.
                if (FlowStep != null)
                {
                    FlowStep.Name = value;
                }
                else
                {
                    flowStepName = value;
                }
            }
        }

        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(0, "Label From Data", new[] { "Configuration Rules" })]
        public bool LabelFromData
		{
			get { return this.labelFromData; }
			set
			{
                // InputData is also announced because the list of requested inputs depends on this
                // switch.
                this.labelFromData = value;
                OnPropertyChanged("LabelFromData");
				OnPropertyChanged("InputData");
			}
		}

		/// <summary>
		/// Shared by InputData and GetDisplayData as the label input name. It is a mutable public
		/// static, so reassigning it changes the name in both places for every instance.
		/// </summary>
		public static string TEXT_DATA_NAME = "Text";

        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(1, "Highlight Rules", new[] { "Configuration Rules" })]
        public bool HighlightFromData
		{
			get { return this.highlightFromData; }
			set
			{
                this.highlightFromData = value;
                OnPropertyChanged("HighlightFromData");
				OnPropertyChanged("InputData");
			}
		}

        #region Color Rules

        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(12, "Color (Rule1)", new[] { "Configuration Rules" })]
        public bool ColorRule1
        {
            get { return this._colorRule1; }
            set
            {
                this._colorRule1 = value;
                OnPropertyChanged("ColorRule1");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// Visibility of this color is tied to the ColorRule1 switch through the attribute below
        /// it.
        /// </summary>
        [BooleanPropertyHidden("ColorRule1", false)]
        [PropertyClassification(13, "Foreground Color (Rule1)", new[] { "Configuration Rules" })]
        public DesignerColor ForegroundColorRule1
        {
            get { return this._foregroundColorRule1; }
            set
            {
                this._foregroundColorRule1 = value;
                OnPropertyChanged("ForegroundColorRule1");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("ColorRule1", false)]
        [PropertyClassification(14, "Background Color (Rule1)", new[] { "Configuration Rules" })]
        public DesignerColor BackgroundColorRule1
        {
            get { return this._backgroundColorRule1; }
            set
            {
                this._backgroundColorRule1 = value;
                OnPropertyChanged("BackgroundColorRule1");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(22, "Color (Rule2)", new[] { "Configuration Rules" })]
        public bool ColorRule2
        {
            get { return this._colorRule2; }
            set
            {
                this._colorRule2 = value;
                OnPropertyChanged("ColorRule2");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("ColorRule2", false)]
        [PropertyClassification(23, "Foreground Color (Rule2)", new[] { "Configuration Rules" })]
        public DesignerColor ForegroundColorRule2
        {
            get { return this._foregroundColorRule2; }
            set
            {
                this._foregroundColorRule2 = value;
                OnPropertyChanged("ForegroundColorRule2");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("ColorRule2", false)]
        [PropertyClassification(24, "Background Color (Rule2)", new[] { "Configuration Rules" })]
        public DesignerColor BackgroundColorRule2
        {
            get { return this._backgroundColorRule2; }
            set
            {
                this._backgroundColorRule2 = value;
                OnPropertyChanged("BackgroundColorRule2");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// Rule 3 is checked last, so it only applies when rules 1 and 2 are off or their inputs
        /// are not true.
        /// </summary>
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(32, "Color (Rule3)", new[] { "Configuration Rules" })]
        public bool ColorRule3
        {
            get { return this._colorRule3; }
            set
            {
                this._colorRule3 = value;
                OnPropertyChanged("ColorRule3");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("ColorRule3", false)]
        [PropertyClassification(33, "Foreground Color (Rule3)", new[] { "Configuration Rules" })]
        public DesignerColor ForegroundColorRule3
        {
            get { return this._foregroundColorRule3; }
            set
            {
                this._foregroundColorRule3 = value;
                OnPropertyChanged("ForegroundColorRule3");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("ColorRule3", false)]
        [PropertyClassification(34, "Background Color (Rule3)", new[] { "Configuration Rules" })]
        public DesignerColor BackgroundColorRule3
        {
            get { return this._backgroundColorRule3; }
            set
            {
                this._backgroundColorRule3 = value;
                OnPropertyChanged("BackgroundColorRule3");
                OnPropertyChanged("InputData");
            }
        }

        #endregion

        /// <summary>
        /// When true, a "Should Hide" input is requested and passed on unchecked as "hide".
        /// </summary>
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(7, "Hidden Rules", new[] { "Configuration Rules" })]
        public bool HiddenFromData
        {
            get { return this.hiddenFromData; }
            set
            {
                this.hiddenFromData = value;
                OnPropertyChanged("HiddenFromData");
                OnPropertyChanged("InputData");
            }
        }


        #region Image Rules

        /// <summary>
        /// Image switches carry two visibility attributes, one tied to SupportsImage and one to
        /// IsDiagramTile.
        /// </summary>
        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(122, "Image (Rule1)", new[] { "Configuration Rules" })]
        public bool ImageRule1
        {
            get { return this._imageRule1; }
            set
            {
                this._imageRule1 = value;
                OnPropertyChanged("ImageRule1");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("ImageRule1", false)]
        [PropertyClassification(123, "Image (Rule1)", new[] { "Configuration Rules" })]
        public ImageInfo Image1
        {
            get { return this._image1; }
            set
            {
                this._image1 = value;
                OnPropertyChanged("Image1");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(222, "Image (Rule2)", new[] { "Configuration Rules" })]
        public bool ImageRule2
        {
            get { return this._imageRule2; }
            set
            {
                this._imageRule2 = value;
                OnPropertyChanged("ImageRule2");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("ImageRule2", false)]
        [PropertyClassification(223, "Image (Rule2)", new[] { "Configuration Rules" })]
        public ImageInfo Image2
        {
            get { return this._image2; }
            set
            {
                this._image2 = value;
                OnPropertyChanged("Image2");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(322, "Image (Rule3)", new[] { "Configuration Rules" })]
        public bool ImageRule3
        {
            get { return this._imageRule3; }
            set
            {
                this._imageRule3 = value;
                OnPropertyChanged("ImageRule3");
                OnPropertyChanged("InputData");
            }
        }

        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("ImageRule3", false)]
        [PropertyClassification(323, "Image (Rule3)", new[] { "Configuration Rules" })]
        public ImageInfo Image3
        {
            get { return this._image3; }
            set
            {
                this._image3 = value;
                OnPropertyChanged("Image3");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// The stored images have no part in this fallback. Only the run-time "DynamicImage" value
        /// is used.
        /// </summary>
        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(324, "Dynamic Image", new[] { "Configuration Rules" })]
        public bool DynamicImage
        {
            get { return this.dynamicImage; }
            set
            {
                this.dynamicImage = value;
                OnPropertyChanged("DynamicImage");
                OnPropertyChanged("InputData");
            }
        }

        #endregion

        /// <summary>
        /// Builds a new array on every read, in a fixed order: label, highlight, color rules 1–3,
        /// image rules 1–3, hide, dynamic image. For example, with LabelFromData and ColorRule2 on
        /// it returns [string "Text", bool "Color Rule 2"]. With every switch off it returns an
        /// empty array.
        /// </summary>
        public virtual DataDescription[] InputData
        {

            get
            {
                List<DataDescription> inputData = new List<DataDescription>();
                if (this.labelFromData)
                {
                    inputData.Add(new DataDescription
						(typeof(string),
						 TEXT_DATA_NAME));
                }
                if (this.highlightFromData)
                {
                    inputData.Add(new DataDescription
						(typeof(bool),
						 "Should Highlight"));
                }
                
                if (_colorRule1)
                {
                    inputData.Add(new DataDescription
                        (typeof(bool),
                         "Color Rule 1"));
                }

                if (_colorRule2)
                {
                    inputData.Add(new DataDescription
                        (typeof(bool),
                         "Color Rule 2"));
                }

                if (_colorRule3)
                {
                    inputData.Add(new DataDescription
                        (typeof(bool),
                         "Color Rule 3"));
                }

                if (_imageRule1)
                {
                    inputData.Add(new DataDescription
                        (typeof(bool),
                         "Image Rule 1"));
                }

                if (_imageRule2)
                {
                    inputData.Add(new DataDescription
                        (typeof(bool),
                         "Image Rule 2"));
                }

                if (_imageRule3)
                {
                    inputData.Add(new DataDescription
                        (typeof(bool),
                         "Image Rule 3"));
                }

                if (this.hiddenFromData)
                {
                    inputData.Add(new DataDescription
						(typeof(bool),
						 "Should Hide"));
                }

                // Unlike the other entries, this input is typed as ImageInfo rather than bool,
                // because the value itself is displayed.
                if (this.DynamicImage)
                {
                    inputData.Add(new DataDescription
                        (typeof(ImageInfo),
                         "DynamicImage"));
                }

                return inputData.ToArray();
            }
        }

        /// <summary>
        /// Reads the run-time values requested by InputData and maps them to display keys. Label,
        /// highlight and hide values are passed through without a type check. Colors and images
        /// each come from the first rule that fires.
        /// </summary>
        public virtual DataPair[] GetDisplayData(StepStartData data)
        {
            List<DataPair> dataPairs = new List<DataPair>();
            if (this.labelFromData)
            {
                dataPairs.Add(new DataPair("text", data[TEXT_DATA_NAME]));
            }
            if (this.highlightFromData)
            {
                dataPairs.Add(new DataPair("highlight", data["Should Highlight"]));
            }
            if (this.hiddenFromData)
            {
                dataPairs.Add(new DataPair("hide", data["Should Hide"]));
            }

            // A rule fires only if its switch is on and its input is a boxed bool equal to true. A
            // null or non-bool value counts as not firing, so the chain moves on. For example, if
            // rules 1 and 3 both fire, only rule 1's two colors are emitted.
            if (_colorRule1 && 
                data["Color Rule 1"] != null && 
                data["Color Rule 1"] is bool && 
                (bool)data["Color Rule 1"])
            {
                dataPairs.Add(new DataPair("foregroundColor", ForegroundColorRule1));
                dataPairs.Add(new DataPair("backgroundColor", BackgroundColorRule1));
            }
            else if (_colorRule2 && 
                data["Color Rule 2"] != null && 
                data["Color Rule 2"] is bool && 
                (bool)data["Color Rule 2"])
            {
                dataPairs.Add(new DataPair("foregroundColor", ForegroundColorRule2));
                dataPairs.Add(new DataPair("backgroundColor", BackgroundColorRule2));
            }
            else if (_colorRule3 && 
                data["Color Rule 3"] != null && 
                data["Color Rule 3"] is bool && 
                (bool)data["Color Rule 3"])
            {
                dataPairs.Add(new DataPair("foregroundColor", ForegroundColorRule3));
                dataPairs.Add(new DataPair("backgroundColor", BackgroundColorRule3));
            }

            // A separate first-match chain for the image: rules 1, 2 and 3 in that order, then the
            // dynamic image. At most one "image" pair is added.
            if (_imageRule1 &&
                data["Image Rule 1"] != null &&
                data["Image Rule 1"] is bool &&
                (bool)data["Image Rule 1"])
            {
                dataPairs.Add(new DataPair("image", Image1));
            }
            else if (_imageRule2 &&
                data["Image Rule 2"] != null &&
                data["Image Rule 2"] is bool &&
                (bool)data["Image Rule 2"])
            {
                dataPairs.Add(new DataPair("image", Image2));
            }
            else if (_imageRule3 &&
                data["Image Rule 3"] != null &&
                data["Image Rule 3"] is bool &&
                (bool)data["Image Rule 3"])
            {
                dataPairs.Add(new DataPair("image", Image3));
            }

            else if (DynamicImage)
            {
                // A null dynamic value adds no "image" pair at all, unlike a fixed rule whose
                // stored image is null.
                if (data["DynamicImage"] != null)
                {
                    dataPairs.Add(new DataPair("image", data["DynamicImage"]));
                }
            }



            // The pairs stay in the order they were added: text, highlight, hide, colors, then
            // image.
            return dataPairs.ToArray();
        }
    }
}
