/*
 * Base for annotation steps whose label, highlight, visibility, colors and image can be driven by
 * flow data. Boolean rule flags decide which named inputs InputData declares. GetDisplayData later
 * reads the step's start data under those same names and turns them into display pairs. Every
 * rule-related setter raises a change for itself and for "InputData", so anything bound to the
 * input list rebuilds it when a rule is switched. Subclasses such as the chart steps extend both
 * InputData and GetDisplayData by concatenating onto these results.
 */
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Annotations
{
    public class BaseAnnotationStepWithDynamicData : BaseAnnotationStep, IDisplayStep, IDataProducer
    {
        /// <summary>
        /// Shared key for the label input; InputData declares it and GetDisplayData reads it, so
        /// both stay in step.
        /// </summary>
        public static string TEXT_DATA_NAME = "Text";

        /// <summary>
        /// Rule background colors start transparent, so a rule that fires without a chosen
        /// background leaves the background see-through.
        /// </summary>
        [WritableValue]
        DesignerColor _backgroundColorRule1 = DesignerColor.Transparent;
        [WritableValue]
        DesignerColor _backgroundColorRule2 = DesignerColor.Transparent;
        [WritableValue]
        DesignerColor _backgroundColorRule3 = DesignerColor.Transparent;

        [BooleanPropertyHidden("IsDiagramTile", false)]
        [DataMember]
        [PropertyClassification(categoryID: -1, category: "Text", groups: new string[] { "Configuration Defaults" })]
        public virtual string Text
        {
            // The getter reads only FlowStep, so before a FlowStep is attached it returns null; a
            // value set in that state is kept in flowStepName instead.
            get => FlowStep?.Name;
            set
            {
                if (FlowStep != null)
                    FlowStep.Name = value;
                else
                    flowStepName = value;
            }
        }

        [WritableValue]
        bool labelFromData = false;
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(categoryID:0, category: "Label From Data", groups: new string[] { "Configuration Rules" })]
        public bool LabelFromData
        {
            get
            {
                return labelFromData;
            }
            set 
            {
                // Assigns directly instead of using ChangeProperty and raises the notifications by
                // hand.
                labelFromData = value;
                OnPropertyChanged("LabelFromData");
                // Also raised because this flag adds or removes the "Text" input, and bound views
                // must re-read InputData.
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        bool highlightFromData = false;
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(categoryID: 1, category: "Highlight Rules", groups: new string[] { "Configuration Rules" })]
        public bool HighlightFromData
        {
            get
            {
                return highlightFromData;
            }
            set
            {
                highlightFromData = value;
                OnPropertyChanged("HighlightFromData");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// Enables color rule 1: declares a boolean "Color Rule 1" input and, when that input is
        /// true, applies the rule's foreground and background colors.
        /// </summary>
        [WritableValue]
        bool _colorRule1;
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(categoryID: 12, category: "Color (Rule1)", groups: new string[] { "Configuration Rules" })]
        public bool ColorRule1
        {
            get
            {
                return _colorRule1;
            }
            set
            {
                _colorRule1 = value;
                OnPropertyChanged("ColorRule1");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// No initializer, so the rule-1 foreground is null until a color is picked and is sent as
        /// null if the rule fires.
        /// </summary>
        [WritableValue]
        DesignerColor _foregroundColorRule1;
        [BooleanPropertyHidden("ColorRule1", false)]
        [PropertyClassification(categoryID: 13, category: "Foreground Color (Rule1)", groups: new string[] { "Configuration Rules" })]
        public DesignerColor ForegroundColorRule1
        {
            get
            {
                return _foregroundColorRule1;
            }
            set
            {
                _foregroundColorRule1 = value;
                OnPropertyChanged("ForegroundColorRule1");
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(categoryID: 14, category: "Background Color (Rule1)", groups: new string[] { "Configuration Rules" })]
        [BooleanPropertyHidden("ColorRule1", false)]
        public DesignerColor BackgroundColorRule1
        {
            get
            {
                return _backgroundColorRule1;
            }
            set
            {
                _backgroundColorRule1 = value;
                OnPropertyChanged("BackgroundColorRule1");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        bool _colorRule2;
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(categoryID: 22, category: "Color (Rule2)", groups: new string[] { "Configuration Rules" })]
        public bool ColorRule2
        {
            get
            {
                return _colorRule2;
            }
            set
            {
                _colorRule2 = value;
                OnPropertyChanged("ColorRule2");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        DesignerColor _foregroundColorRule2;
        [BooleanPropertyHidden("ColorRule2", false)]
        [PropertyClassification(categoryID: 23, category: "Foreground Color (Rule2)", groups: new string[] { "Configuration Rules" })]
        public DesignerColor ForegroundColorRule2
        {
            get
            {
                return _foregroundColorRule2;
            }
            set
            {
                _foregroundColorRule2 = value;
                OnPropertyChanged("ForegroundColorRule2");
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(categoryID: 24, category: "Background Color (Rule2)", groups: new string[] { "Configuration Rules" })]
        [BooleanPropertyHidden("ColorRule2", false)]
        public DesignerColor BackgroundColorRule2
        {
            get
            {
                return _backgroundColorRule2;
            }
            set
            {
                _backgroundColorRule2 = value;
                OnPropertyChanged("BackgroundColorRule2");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        bool _colorRule3;
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(categoryID: 32, category: "Color (Rule3)", groups: new string[] { "Configuration Rules" })]
        public bool ColorRule3
        {
            get
            {
                return _colorRule3;
            }
            set
            {
                _colorRule3 = value;
                OnPropertyChanged("ColorRule3");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        DesignerColor _foregroundColorRule3;
        [BooleanPropertyHidden("ColorRule3", false)]
        [PropertyClassification(categoryID: 33, category: "Foreground Color (Rule3)", groups: new string[] { "Configuration Rules" })]
        public DesignerColor ForegroundColorRule3
        {
            get
            {
                return _foregroundColorRule3;
            }
            set
            {
                _foregroundColorRule3 = value;
                OnPropertyChanged("ForegroundColorRule3");
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(categoryID: 34, category: "Background Color (Rule3)", groups: new string[] { "Configuration Rules" })]
        [BooleanPropertyHidden("ColorRule3", false)]
        public DesignerColor BackgroundColorRule3
        {
            get
            {
                return _backgroundColorRule3;
            }
            set
            {
                _backgroundColorRule3 = value;
                OnPropertyChanged("BackgroundColorRule3");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// When set, the "Should Hide" input is declared and its value is passed to the display as
        /// "hide".
        /// </summary>
        [WritableValue]
        bool hiddenFromData = false;
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(categoryID: 7, category: "Hidden Rules", groups: new string[] { "Configuration Rules" })]
        public bool HiddenFromData
        {
            get
            {
                return hiddenFromData;
            }
            set
            {
                hiddenFromData = value;
                OnPropertyChanged("HiddenFromData");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// Enables image rule 1: declares a boolean "Image Rule 1" input that selects Image1 when
        /// true.
        /// </summary>
        [WritableValue]
        bool _imageRule1;
        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(categoryID: 122, category: "Image (Rule1)", groups: new string[] { "Configuration Rules" })]
        public bool ImageRule1
        {
            get
            {
                return _imageRule1;
            }
            set
            {
                _imageRule1 = value;
                OnPropertyChanged("ImageRule1");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// Image shown when rule 1 fires; it stays null until chosen.
        /// </summary>
        [WritableValue]
        ImageInfo _image1;
        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("ImageRule1", false)]
        [PropertyClassification(categoryID: 123, category: "Image (Rule1)", groups: new string[] { "Configuration Rules" })]
        public ImageInfo Image1
        {
            get
            {
                return _image1;
            }
            set
            {
                _image1 = value;
                OnPropertyChanged("Image1");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        bool _imageRule2;
        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(categoryID: 222, category: "Image (Rule2)", groups: new string[] { "Configuration Rules" })]
        public bool ImageRule2
        {
            get
            {
                return _imageRule2;
            }
            set
            {
                _imageRule2 = value;
                OnPropertyChanged("ImageRule2");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        ImageInfo _image2;
        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("ImageRule2", false)]
        [PropertyClassification(categoryID: 223, category: "Image (Rule2)", groups: new string[] { "Configuration Rules" })]
        public ImageInfo Image2
        {
            get
            {
                return _image2;
            }
            set
            {
                _image2 = value;
                OnPropertyChanged("Image2");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        bool _imageRule3;
        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("IsDiagramTile", false)]
        [PropertyClassification(categoryID: 322, category: "Image (Rule3)", groups: new string[] { "Configuration Rules" })]
        public bool ImageRule3
        {
            get
            {
                return _imageRule3;
            }
            set
            {
                _imageRule3 = value;
                OnPropertyChanged("ImageRule3");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        ImageInfo _image3;
        [BooleanPropertyHidden("SupportsImage", false)]
        [BooleanPropertyHidden("ImageRule3", false)]
        [PropertyClassification(categoryID: 323, category: "Image (Rule3)", groups: new string[] { "Configuration Rules" })]
        public ImageInfo Image3
        {
            get
            {
                return _image3;
            }
            set
            {
                _image3 = value;
                OnPropertyChanged("Image3");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// Builds the input list fresh on each read from the current flags, in a fixed order: text,
        /// highlight, color rules 1 to 3, image rules 1 to 3, then hide. For example, with
        /// LabelFromData and ColorRule2 set the result is a string "Text" input followed by a bool
        /// "Color Rule 2" input; with no flags set it is an empty array.
        /// </summary>
        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> ret = new List<DataDescription>();

                // The label input is the only string-typed one; all others are booleans.
                if (labelFromData)
                    ret.Add(new DataDescription(typeof(string), TEXT_DATA_NAME));
                if (highlightFromData)
                    ret.Add(new DataDescription(typeof(bool), "Should Highlight"));


                if (_colorRule1)
                {
                    ret.Add(new DataDescription(typeof(bool), "Color Rule 1"));
                }

                if (_colorRule2)
                {
                    ret.Add(new DataDescription(typeof(bool), "Color Rule 2"));
                }
                if (_colorRule3)
                {
                    ret.Add(new DataDescription(typeof(bool), "Color Rule 3"));
                }

                if (_imageRule1)
                {
                    ret.Add(new DataDescription(typeof(bool), "Image Rule 1"));
                }

                if (_imageRule2)
                {
                    ret.Add(new DataDescription(typeof(bool), "Image Rule 2"));
                }
                if (_imageRule3)
                {
                    ret.Add(new DataDescription(typeof(bool), "Image Rule 3"));
                }

                if (hiddenFromData)
                    ret.Add(new DataDescription(typeof(bool), "Should Hide"));

                return ret.ToArray();
            }
        }

        /// <summary>
        /// Maps the start data to display pairs under fixed lower-case keys: text, highlight, hide,
        /// foregroundColor, backgroundColor and image. Values are only read for flags that are set,
        /// matching the inputs InputData declared.
        /// </summary>
        public virtual DataPair[] GetDisplayData(StepStartData data)
        {
            List<DataPair> ret = new List<DataPair>();
            // Label, highlight and hide values are passed through as they come, with no type
            // check.
            if (labelFromData)
                ret.Add(new DataPair("text", data[TEXT_DATA_NAME]));
            if (highlightFromData)
                ret.Add(new DataPair("highlight", data["Should Highlight"]));
            if (hiddenFromData)
                ret.Add(new DataPair("hide", data["Should Hide"]));

            // Color rules are tried in order 1, 2, 3 and only the first whose input is a boolean
            // true applies, so at most one foreground/background pair is added. For example, with
            // rules 1 and 3 enabled, "Color Rule 1" false and "Color Rule 3" true, rule 3's colors
            // are used. Checking the flag first means an undeclared input is never read. A
            // non-boolean value such as a string does not fire a rule.
            if (_colorRule1 && data["Color Rule 1"] != null && data["Color Rule 1"] is bool && (bool)data["Color Rule 1"])
            {
                ret.Add(new DataPair("foregroundColor", this.ForegroundColorRule1));
                ret.Add(new DataPair("backgroundColor", this.BackgroundColorRule1));
            }
            else if (_colorRule2 && data["Color Rule 2"] != null && data["Color Rule 2"] is bool && (bool)data["Color Rule 2"])
            {

                ret.Add(new DataPair("foregroundColor", this.ForegroundColorRule2));
                ret.Add(new DataPair("backgroundColor", this.BackgroundColorRule2));
            }
            else if (_colorRule3 && data["Color Rule 3"] != null && data["Color Rule 3"] is bool && (bool)data["Color Rule 3"])
            {
                ret.Add(new DataPair("foregroundColor", this.ForegroundColorRule3));
                ret.Add(new DataPair("backgroundColor", this.BackgroundColorRule3));
            }
            
            // Image rules follow the same first-true-wins order, independent of the color chain,
            // so one color pair and one image can both be added.
            if (_imageRule1 && data["Image Rule 1"] != null && data["Image Rule 1"] is bool && (bool)data["Image Rule 1"])
            {
                ret.Add(new DataPair("image", Image1));
            }
            else if (_imageRule2 && data["Image Rule 2"] != null && data["Image Rule 2"] is bool && (bool)data["Image Rule 2"])
            {
                ret.Add(new DataPair("image", Image2));
            }
            else if (_imageRule3 && data["Image Rule 3"] != null && data["Image Rule 3"] is bool && (bool)data["Image Rule 3"])
            {
                ret.Add(new DataPair("image", Image3));
            }

            // Returns an empty array when no flag is set or no rule input is true.
            return ret.ToArray();
        }
    }
}
