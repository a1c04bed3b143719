/*
 * Slider form component holding a double value, with a numeric range and an optional text scale
 * whose entries come from a static string array or a named data source. Setters also raise change
 * notifications for the properties that depend on them: Min, Max and DefaultValue each notify all
 * three, ScaleType notifies ScaleTexts, and ScaleTexts notifies DefaultTextValue. Several getters
 * return an effective value rather than the stored one: ScaleType reads numeric while the scale is
 * hidden, ScaleTextsDataName reads null under static input, and DefaultTextValue falls back to the
 * first scale text.
 */
using System;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;

using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design;

namespace Welnotec.Components
{
    public sealed class SilverSlider : DataContentBase<object, double>
    {
        /// <summary>
        /// The range starts at 0 to 99 with a value of 0. These three fields carry no WritableValue
        /// mark; their properties carry it instead.
        /// </summary>
        private double min = 0D;
        private double max = 99D;
        private double defaultValue = 0D;
        /// <summary>
        /// Static input is on by default, so ScaleTextsDataName reads null until it is turned off.
        /// </summary>
        [WritableValue]
        private bool staticInput = true;
        [WritableValue]
        private bool showScale = false;
        /// <summary>
        /// Kept apart from showScale and not cleared when the scale is hidden, so turning ShowScale
        /// back on brings the earlier choice back through the ScaleType getter.
        /// </summary>
        [WritableValue]
        private SliderScaleType scaleType = SliderScaleType.numeric;
        [WritableValue()]
        private string defaultTextValue = string.Empty;
        [WritableValue()]
        private string[] scaleTexts;
        [WritableValue()]
        private string scaleTextsDataName;
        private String sliderCssClass;
        private String sliderHandleCssClass;

        [PropertyClassification(5, "Static Input", "Slider Data")]
        public override bool StaticInput
        {
            get { return staticInput; }
            set { staticInput = value; OnPropertyChanged("StaticInput"); }
        }

        [ClientOption]
        [PropertyClassification(3, "Show Scale", "Slider Data")]
        public bool ShowScale
        {
            get { return showScale; }
            set { showScale = value; OnPropertyChanged("ShowScale"); }
        }

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(6, "Min", "Slider Data")]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.numeric, false)]
        public double Min
        {
            get { return min; }
            // The value is stored as given, with no clamping against Max. Max and DefaultValue are
            // notified as well, so anything bound to one part of the range refreshes all three.
            set { min = value; OnPropertyChanged("Min"); OnPropertyChanged("Max"); OnPropertyChanged("DefaultValue"); }
        }
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(7, "Max", "Slider Data")]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.numeric, false)]
        public double Max
        {
            get { return max; }
            set { max = value; OnPropertyChanged("Max"); OnPropertyChanged("Min"); OnPropertyChanged("DefaultValue"); }
        }
        [ClientOption()]
        [WritableValue]
        [PropertyClassification(8, "Value", "Slider Data")]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.numeric, false)]
        public override double DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; OnPropertyChanged("DefaultValue"); OnPropertyChanged("Min"); OnPropertyChanged("Max"); }
        }

        [ClientOption]
        [PropertyClassification(4, "Scale Type", "Slider Data")]
        [PropertyHiddenByValue("ShowScale", true, false)]        
        public SliderScaleType ScaleType
        {
            get
            {
                // Hides the stored choice while no scale is shown. For example, with showScale
                // false and scaleType text, this returns numeric.
                return !showScale ? SliderScaleType.numeric :  scaleType;
            }
            set
            {
                // Compares the stored field, not the getter. Setting the same value raises
                // nothing, but setting text while the scale is hidden still stores it and
                // notifies.
                if (scaleType != value)
                {
                    scaleType = value;
                    OnPropertyChanged("ScaleType");
                    // ScaleTexts is notified because its visibility is declared against ScaleType.
                    OnPropertyChanged("ScaleTexts");
                }
            }
        }

        [ClientOption()]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.text, false)]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [PropertyClassification(9, "Scale Texts", "Slider Data")]
        public string[] ScaleTexts
        {
            get { return scaleTexts; }
            // DefaultTextValue is notified because its getter's fallback reads scaleTexts.
            set { scaleTexts = value; OnPropertyChanged("ScaleTexts"); OnPropertyChanged("DefaultTextValue"); }
        }

        [ClientOption]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.text, false)]
        [PropertyHiddenByValue("StaticInput", false, false)]
        [PropertyClassification(5, "Scale Texts Data Name", "Slider Data")]
        public string ScaleTextsDataName
        {
            // Returns null whenever StaticInput is true. The stored name is kept and comes back
            // once static input is turned off.
            get { return StaticInput ? null : scaleTextsDataName; }
            set { scaleTextsDataName = value; OnPropertyChanged("ScaleTextsDataName"); }
        }

        [ClientOption()]
        [PropertyClassification(10, "Default Text Value", "Slider Data")]
        [SelectStringEditor("ScaleTexts", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.text, false)]
        public string DefaultTextValue
        {
            get
            {
                // The fallback is written into the field and raises no notification. For example,
                // texts {"Low","High"} with an empty default yield "Low", and "Low" stays even if
                // ScaleTexts later changes.
                if (string.IsNullOrEmpty(defaultTextValue) && scaleTexts != null && scaleTexts.Length > 0)
                {
                    defaultTextValue = scaleTexts[0];
                }
                return defaultTextValue;
            }
            set { defaultTextValue = value; OnPropertyChanged("DefaultTextValue"); }
        }

        [WritableValue]
        [PropertyClassification(-5, "Slider Css Class", "View" ,"Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String SliderCssClass
        {
            get => sliderCssClass;
            set
            {
                sliderCssClass = value;
                OnPropertyChanged(nameof(SliderCssClass));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Slider Handle Css Class", "View" , "Css Classes" )]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String SliderHandleCssClass
        {
            get => sliderHandleCssClass;
            set
            {
                sliderHandleCssClass = value;
                OnPropertyChanged(nameof(SliderHandleCssClass));
            }
        }
    }
}
