/*
 * Defines three form designer components. The first is a slider whose value is either a number
 * bounded by Min and Max or a text label picked from a scale. The other two are buttons that start
 * a flow, one drawn as a plain button and one as a hyperlink. The slider's property setters raise
 * change notifications for related properties, so dependent entries in the property grid refresh
 * together. At run time ConsumeData loads the slider value and a runtime label list, and the value
 * is then reported through ProduceData, ServerData, ClientData and the server state pairs, each of
 * which reads it through SliderValue. The runtime label list sliderScaleTexts is shared by
 * ConsumeData, the server state methods and the ServerData and ClientData properties, and it is
 * kept apart from the designer-side ScaleTexts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Mapping;

namespace Welnotec.Components
{
    /// <summary>
    /// ValueObject holds the current value in whatever form it arrived, and it is turned into a
    /// number or a string only when read through SliderValue.
    /// </summary>
    public class SilverSlider : DataContentBase<object, object>, ISilverFormDataProducer, IControlDataToClientDataConverter
    {
        /// <summary>
        /// With Min 0, Max 99 and a default value of 0, a new slider passes the Default-scale
        /// checks in GetValidationIssues without any designer change.
        /// </summary>
        double min = 0f;
        double max = 99f;
        double defaultValue = 0f;

        [WritableValue]
        private bool showScale = false;

        [WritableValue]
        private SliderScaleType scaleType = SliderScaleType.Default;

        [WritableValue]
        private bool staticInput = true;

        [WritableValue]
        private string[] scaleTexts = null;

        [WritableValue]
        private string scaleTextsDataName = null;

        /// <summary>
        /// These two fields carry no WritableValue attribute; the matching SliderCssClass and
        /// SliderHandleCssClass properties carry it instead.
        /// </summary>
        private string sliderCssClass = null;
        private string sliderHandleCssClass = null;
        [WritableValue]
        private string defaultTextValue = string.Empty;

        /// <summary>
        /// Runtime labels, filled by ConsumeData, SetServerStateData or the ServerData setter. The
        /// list starts empty, so GetServerStateData and ClientData send an empty array until one of
        /// those runs.
        /// </summary>
        private List<string> sliderScaleTexts = new List<string>();

        public SilverSlider()
        {
            Initialize();
        }

        private void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Slider";
            this.RequestedWidth = 125;
            this.RequestedHeight = 20;
        }

        [PropertyClassification(5, "Static Input", new string[] { "Slider Data" })]
        public override bool StaticInput
        {
            get
            {
                return this.staticInput;
            }
            set
            {
                this.staticInput = value;
                OnPropertyChanged(nameof(StaticInput));
            }
        }

        [ClientOption]
        [PropertyClassification(3, "Show Scale", new string[] { "Slider Data" })]
        public bool ShowScale
        {
            get { return showScale; }
            set
            {
                showScale = value;
                OnPropertyChanged(nameof(ShowScale));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Min", new string[] { "Slider Data" })]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.Default, false)]
        public double Min
        {
            get
            {
                return min;
            }
            // Max and DefaultValue are notified as well, because GetValidationIssues compares all
            // three values, so changing one can make another valid or invalid.
            set
            {
                min = value;
                OnPropertyChanged(nameof(Min));
                OnPropertyChanged(nameof(Max));
                OnPropertyChanged(nameof(DefaultValue));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Max", new string[] { "Slider Data" })]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.Default, false)]
        public double Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
                OnPropertyChanged(nameof(Max));
                OnPropertyChanged(nameof(Min));
                OnPropertyChanged(nameof(DefaultValue));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(8, "Value", new string[] { "Slider Data" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.Default, false)]
        public double DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
                OnPropertyChanged(nameof(DefaultValue));
                OnPropertyChanged(nameof(Min));
                OnPropertyChanged(nameof(Max));
            }
        }

        [ClientOption]
        [PropertyClassification(4, "Scale Type", new string[] { "Slider Data" })]
        [PropertyHiddenByValue("ShowScale", true, false)]
        public SliderScaleType ScaleType
        {
            // Reads as Default whenever ShowScale is off, even if Custom is stored. Validation,
            // SliderValue, OutcomeScenarios, ConsumeData and InputData all test this property, so
            // a hidden scale is treated as numeric everywhere.
            get
            {
                if (showScale == false)
                    return SliderScaleType.Default;

                return scaleType;
            }
            set
            {
                // Compares against the stored field rather than the getter, so setting Custom
                // while ShowScale is off still stores it and raises notifications. Assigning the
                // value already stored raises nothing.
                if (scaleType != value)
                {
                    scaleType = value;
                    OnPropertyChanged(nameof(ScaleType));
                    OnPropertyChanged(nameof(ScaleTexts));
                }
            }
        }

        [ClientOption]
        [PropertyClassification(9, "Scale Texts", new string[] { "Slider Data" })]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.Custom, false)]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [HtmlEncodeValue]
        public string[] ScaleTexts
        {
            get
            {
                return scaleTexts;
            }
            set
            {
                scaleTexts = value;
                OnPropertyChanged(nameof(ScaleTexts));
                OnPropertyChanged(nameof(DefaultTextValue));
            }
        }

        [ClientOption]
        [PropertyClassification(5, "Scale Texts Data Name", new string[] { "Slider Data" })]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.Custom, false)]
        [PropertyHiddenByValue("StaticInput", false, false)]
        public string ScaleTextsDataName
        {
            // Returns null while StaticInput is true. In that case ConsumeData falls back to the
            // designer ScaleTexts, and ServerData and InputData leave out the labels entry.
            get
            {
                if (StaticInput == true)
                    return null;

                return scaleTextsDataName;
            }
            set
            {
                scaleTextsDataName = value;
                OnPropertyChanged(nameof(ScaleTextsDataName));
            }
        }

        [ClientOption]
        [PropertyClassification(10, "Default Text Value", new string[] { "Slider Data" })]
        [SelectStringEditor(nameof(ScaleTexts), SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [PropertyHiddenByValue("ScaleType", SliderScaleType.Custom, false)]
        public string DefaultTextValue
        {
            // When the stored value is empty, the getter takes the first scale text and writes it
            // into the field, so the choice persists on later reads. Example: with ScaleTexts
            // {"Low","High"} and an empty default, the getter returns "Low" and stores it.
            get
            {
                if (string.IsNullOrEmpty(defaultTextValue) && scaleTexts != null && scaleTexts.Length > 0)
                {
                    defaultTextValue = scaleTexts[0];
                }
                return defaultTextValue;
            }
            set
            {
                defaultTextValue = value;
                OnPropertyChanged(nameof(DefaultTextValue));
            }

        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Slider Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor(nameof(CssClassList), SelectStringEditorType.DropdownList, true)]
        public String SliderCssClass
        {
            get { return this.sliderCssClass; }
            set
            {
                this.sliderCssClass = value;
                OnPropertyChanged(nameof(SliderCssClass));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Slider Handle Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor(nameof(CssClassList), SelectStringEditorType.DropdownList, true)]
        public String SliderHandleCssClass
        {
            get { return this.sliderHandleCssClass; }
            set
            {
                this.sliderHandleCssClass = value;
                OnPropertyChanged(nameof(SliderHandleCssClass));
            }
        }
        /// <summary>
        /// A null value becomes an empty string, and anything else becomes its ToString text.
        /// ControlValues reads the value through here, so its single pair always carries a string,
        /// for example "42" for a stored 42.
        /// </summary>
        protected override object GetValue()
        {
            if (this.ValueObject is null)
                return string.Empty;
            return this.ValueObject.ToString();
        }
        /// <summary>
        /// Stores the new value and returns true only when GetConvertedValue of the old value and
        /// of the new value compare unequal with !=. Otherwise ValueObject is left as is and false
        /// is returned; SetServerStateData ignores this result.
        /// </summary>
        protected override bool SetValue(object value)
        {
            if (this.GetConvertedValue(this.ValueObject) != this.GetConvertedValue(value))
            {
                this.ValueObject = value;
                return true;
            }
            return false;
        }

        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                var pair = new DataPair(this.DataName, this.GetValue());
                return new DataPair[] { pair };
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());

            // Min/Max checks apply only while ScaleType reads Default. When Min equals Max, both
            // the Min issue and the Max issue are added, since each check is the mirror of the
            // other; for example Min 5 and Max 5 yield two fatal issues. The range check is
            // inclusive, so with Min 0 and Max 99 a value of 99 passes and 100 adds one issue.
            if (this.ScaleType == SliderScaleType.Default)
            {
                if (this.Min >= this.Max)
                    issues.Add(new ValidationIssue(this.Min, "Min cannot be greater than or equal to Max", null, BreakLevel.Fatal, nameof(this.Min)));

                if (this.Max <= this.Min)
                    issues.Add(new ValidationIssue(this.Max, "Max cannot be less than or equal to Min", null, BreakLevel.Fatal, nameof(this.Max)));

                if (Convert.ToDouble(this.DefaultValue) > this.Max || Convert.ToDouble(this.DefaultValue) < this.Min)
                    issues.Add(new ValidationIssue(this.DefaultValue, "Value must be in range of Min and Max", null, BreakLevel.Fatal, nameof(this.DefaultValue)));
            }
            else
            {
                // With a scale of labels, only a data-driven slider is checked. An empty
                // scaleTextsDataName is reported only when IsDataNameRequired is true.
                if (staticInput == false)
                {
                    if (string.IsNullOrEmpty(this.scaleTextsDataName) && this.IsDataNameRequired)
                        issues.Add(new ValidationIssue(this.scaleTextsDataName, "Scale Texts Data Name cannot be empty", null, BreakLevel.Fatal, nameof(this.ScaleTextsDataName)));
                }
            }

            return issues.ToArray();
        }

        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> tmpData = new Dictionary<string, object>();


            // && binds tighter than ||, so each null check guards only its own IndexOf. An
            // outcomePath found in neither array yields an empty dictionary.
            if (this.RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1
                || this.OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)
            {
                tmpData.Add(this.DataName, this.SliderValue);
            }

            return tmpData;
        }

        /// <summary>
        /// Converts ValueObject for output. A null value stays null, and a Custom scale returns the
        /// value's text. Otherwise the text is parsed with Double.TryParse: "42.5" gives the double
        /// 42.5, while a failed parse such as "abc" leaves the initial value, a boxed int 0.
        /// </summary>
        private object SliderValue
        {
            get
            {
                if (this.ValueObject == null)
                    return this.ValueObject;

                object value = 0;
                string stringValue = Convert.ToString(this.ValueObject);

                // The ScaleType property is read here, so a stored Custom type yields a number
                // while ShowScale is off and the ScaleType property reports Default.
                if (this.ScaleType == SliderScaleType.Custom)
                {
                    value = stringValue;
                }
                else
                {
                    double number;

                    if (Double.TryParse(stringValue, out number))
                    {
                        value = number;
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Returns nothing when DataName is blank. The data type is string for a Custom scale and
        /// double otherwise. Each required output gets one entry, and optional outputs that are not
        /// also required get an entry with the extra false and true arguments. Example: with
        /// required {"A"} and optional {"A","B"}, A appears once as required and B once as
        /// optional.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> oRet = new List<OutcomeScenarioData>();

                if (!string.IsNullOrWhiteSpace(this.DataName))
                {
                    DecisionsType oType = null;
                    if (this.ScaleType == SliderScaleType.Custom)
                    {
                        oType = (QuameVex)typeof(string);
                    }
                    else
                    {
                        oType = (QuameVex)typeof(double);
                    }

                    if (oType != null)
                    {
                        foreach (string eoOut in this.RequiredOnOutputs ?? new string[] { })
                        {
                            oRet.Add(new OutcomeScenarioData(eoOut,
                                                             new DataDescription(oType,
                                                                                 this.DataName)));
                        }

                        foreach (string eoOut in (this.OptionalOnOutputs ?? new string[] { }).Except(this.RequiredOnOutputs ?? new string[] { }))
                        {
                            oRet.Add(new OutcomeScenarioData(eoOut,
                                                             new DataDescription(oType,
                                                                                 this.DataName,
                                                                                 false,
                                                                                 true)));
                        }
                    }
                }

                return oRet.ToArray();
            }
        }

        /// <summary>
        /// Labels are loaded before the value. On a Custom scale, labels come from the named data
        /// entry when present, and an entry that is not a string[] gives an empty list. Otherwise
        /// they come from the designer ScaleTexts, and if both are missing the previous list stays.
        /// The value then comes from data when DataName is present, else DefaultTextValue on a
        /// Custom scale, else the numeric DefaultValue.
        /// </summary>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            if (ScaleType == SliderScaleType.Custom)
            {
                if (!string.IsNullOrEmpty(ScaleTextsDataName) && data.ContainsKey(ScaleTextsDataName))
                {
                    sliderScaleTexts = (data[ScaleTextsDataName] as string[] ?? new string[0]).ToList();
                }
                else if (ScaleTexts != null)
                {
                    sliderScaleTexts = ScaleTexts.ToList();
                }
            }
            if (!string.IsNullOrEmpty(DataName) && data.ContainsKey(DataName))
            {
                this.ValueObject = data[DataName];
            }
            else if (this.ScaleType == SliderScaleType.Custom)
            {
                this.ValueObject = DefaultTextValue;
            }
            else
            {
                this.ValueObject = DefaultValue;
            }
        }

        /// <summary>
        /// The value is keyed by ComponentId and the labels by ScaleTextKey. SetServerStateData
        /// reads back the same two keys, so a round trip restores the value through SetValue and
        /// the labels as a list.
        /// </summary>
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetServerStateData()
        {
            return new TorveNor.ServiceLayer.Services.ContextData.DataPair[] { 
                new TorveNor.ServiceLayer.Services.ContextData.DataPair(ComponentId, this.SliderValue),
                new TorveNor.ServiceLayer.Services.ContextData.DataPair(ScaleTextKey, sliderScaleTexts.ToArray())
            };
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(ComponentId))
            {
                object res = serverStateData[ComponentId];
                this.SetValue(res);
            }

            if (serverStateData.ContainsKey(ScaleTextKey))
            {
                // Restored labels go into the runtime list used by GetServerStateData, not into
                // the designer-side ScaleTexts.
                this.sliderScaleTexts = (serverStateData[ScaleTextKey] as string[] ?? new string[0]).ToList();
            }
        }

        /// <summary>
        /// Delegates to the ServerData setter and returns true whatever keys the dictionary holds.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }

        /// <summary>
        /// Prefixing ComponentId gives each instance its own labels key, distinct from the value
        /// pair that is keyed by ComponentId alone.
        /// </summary>
        [PropertyHidden]
        public string ScaleTextKey
        {
            get
            {
                return "_scaleTexts_" + this.ComponentId;
            }
        }

        /// <summary>
        /// Declares no inputs when OutputOnly is set or DataName is blank. A Custom scale declares
        /// a string value, plus a string[] label list when ScaleTextsDataName is set; that name
        /// reads null under StaticInput. Any other scale declares one double.
        /// </summary>
        public override DataDescription[] InputData => this.OutputOnly || string.IsNullOrWhiteSpace(this.DataName) ? new DataDescription[] { } :
            (ScaleType == SliderScaleType.Custom
                    ? (string.IsNullOrWhiteSpace(ScaleTextsDataName)
                            ? new[] { new DataDescription((QuameVex)typeof(string), this.DataName, false, true, true) }
                            : new[] {
                                new DataDescription((QuameVex)typeof(string), this.DataName, false, true, true),
                                new DataDescription((QuameVex)typeof(string[]), ScaleTextsDataName, false, true, true)
                             }
                    )
                    : new[] { new DataDescription((QuameVex)typeof(double), this.DataName, false, true, true) }
             );

        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                // A new dictionary is built on each read. The labels are added as the List itself,
                // whereas GetServerStateData and ClientData send an array copy.
                var oRet = new Dictionary<string, object>();
                oRet.Add(this.DataName, this.SliderValue);

                if (!string.IsNullOrEmpty(this.ScaleTextsDataName))
                {
                    oRet.Add(ScaleTextsDataName, this.sliderScaleTexts);
                }

                return oRet;
            }
            set
            {
                // A null dictionary changes nothing. The value goes through SetControlValue,
                // wrapped in a FormDataDictionary. Labels are accepted from any
                // IEnumerable<string>; any other non-null entry gives an empty list, and a null
                // entry leaves the current list in place.
                if (value == null) return;
                if (!string.IsNullOrEmpty(this.DataName) && value.ContainsKey(this.DataName))
                {
                    this.SetControlValue(new TorveNor.Utilities.Data.FormDataDictionary(value));
                }
                if (!string.IsNullOrEmpty(this.ScaleTextsDataName) && value.ContainsKey(ScaleTextsDataName))
                {
                    var texts = value[this.ScaleTextsDataName];
                    if (texts != null)
                    {
                        string[] converted = (texts as IEnumerable<string>)?.ToArray() ?? new string[0];
                        this.sliderScaleTexts = converted.ToList();
                    }
                }
            }
        }

        [PropertyHidden]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
        {
            get
            {
                // The value pair is keyed by DataName here, while GetServerStateData keys it by
                // ComponentId.
                return new DataPair[] {
                    new DataPair(DataName, this.SliderValue),
                    new DataPair(this.ScaleTextKey, sliderScaleTexts.ToArray())
                    };
            }
            set
            {
                // Only the pair whose Name matches DataName is used, and any labels pair is
                // ignored. Its OutputValue is assigned straight to ValueObject without going
                // through SetValue, so there is no change check.
                if (value == null) return;

                DataPair convertedValue = value.FirstOrDefault(s =>
                {
                    return s.Name == this.DataName;
                });
                if (convertedValue != null)
                    this.ValueObject = convertedValue.OutputValue;
            }
        }


    }

    /// <summary>
    /// Text reads and writes ComponentName, so the "Start Flow" set in Initialize becomes the
    /// component name.
    /// </summary>
    public class SilverStartFlowButton : BaseStartFlowButton<object>
    {
        private bool useFormFont;
        private LabelAttributes buttonFontAttributes;
        private bool overrideBackgroundColor;
        private NorbeTix.UI.Utilities.DesignerColor backgroundColor;

        public SilverStartFlowButton()
        {
            Initialize();
        }

        private void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            this.RequestedWidth = 120;
            this.RequestedHeight = 25;
            // Created here so that the TextFont getter passes a non-null instance by ref on first
            // read.
            buttonFontAttributes = new LabelAttributes();
            this.Text = "Start Flow";
        }

        [PropertyClassification(0, "Text", new[] { "Common Properties" })]
        [WritableValue]
        [ClientOption]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule(BreakLevel.Warning)]
        [HtmlEncodeValue]
        public string Text
        {
            get => this.ComponentName;
            set => this.ComponentName = value;
        }

        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [WritableValue]
        [ClientOption]
        [PropertyHiddenByValue(nameof(UseFormFont), true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // The field is passed by ref, so GetLabelAttributes may replace the stored
                // instance as well as returning a value.
                return this.GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }

            set
            {
                // A null assignment is replaced by a new LabelAttributes, which keeps the field
                // non-null after any set.
                if (value == null)
                {
                    this.buttonFontAttributes = new LabelAttributes();
                }
                else
                {
                    this.buttonFontAttributes = value;
                }

                OnPropertyChanged(nameof(TextFont));
            }
        }

        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        [WritableValue]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            // TextFont is passed as an extra property name because its getter depends on
            // useFormFont.
            set { this.ChangeProperty(ref this.useFormFont, value, nameof(UseFormFont), nameof(TextFont)); }
        }

        [PropertyClassification(45, "Override Background Color", new string[] { "View" })]
        [WritableValue]
        [ClientOption]
        public bool OverrideBackgroundColor
        {
            get { return this.overrideBackgroundColor; }
            // BackgroundColor is passed as an extra name because OverrideBackgroundColor controls
            // whether BackgroundColor is shown.
            set { this.ChangeProperty(ref this.overrideBackgroundColor, value, nameof(OverrideBackgroundColor), nameof(BackgroundColor)); }
        }

        [PropertyClassification(50, "Background Color", new string[] { "View" })]
        [WritableValue]
        [PropertyHiddenByValue(nameof(OverrideBackgroundColor), true, false)]
        [ClientOption]
        public NorbeTix.UI.Utilities.DesignerColor BackgroundColor
        {
            get { return this.backgroundColor; }
            set { this.ChangeProperty(ref this.backgroundColor, value, nameof(BackgroundColor)); }
        }
    }

    /// <summary>
    /// Unlike SilverStartFlowButton, Initialize does not create buttonFontAttributes, so the field
    /// is null until TextFont is set or GetLabelAttributes replaces it through its ref parameter.
    /// </summary>
    public class SilverStartFlowHyperLinkButton : BaseStartFlowButton<object>
    {

        private ShowUnderlineOptions showUnderline;
        private bool useFormFont;
        private LabelAttributes buttonFontAttributes;
        /// <summary>
        /// New hyperlink buttons start left-aligned and vertically centred.
        /// </summary>
        private LabelAlignment alignment = LabelAlignment.Left;
        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;

        public SilverStartFlowHyperLinkButton()
        {
            Initialize();
        }

        private void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            this.RequestedWidth = 160;
            this.RequestedHeight = 20;
            this.Text = "Start Flow HyperLink Button";
        }

        [PropertyClassification(1, "Text", new[] { "Common Properties" })]
        [WritableValue]
        [ClientOption]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule(BreakLevel.Warning)]
        [HtmlEncodeValue]
        public String Text
        {
            // Text is stored as ComponentName, so the initial "Start Flow HyperLink Button"
            // becomes the component name.
            get => this.ComponentName;
            set => this.ComponentName = value;
        }

        [PropertyClassification(21, "Show Underline", new string[] { "View" })]
        [WritableValue]
        [ClientOption]
        public ShowUnderlineOptions ShowUnderline
        {
            get { return this.showUnderline; }
            // Sets the field and raises the notification on every assignment, including one that
            // repeats the current value.
            set
            {
                this.showUnderline = value;
                this.OnPropertyChanged(nameof(ShowUnderline));
            }
        }

        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        [WritableValue]
        [ClientOption]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            // TextFont is passed as an extra property name, since its getter reads useFormFont.
            set { this.ChangeProperty(ref this.useFormFont, value, nameof(UseFormFont), nameof(TextFont)); }
        }

        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [WritableValue]
        [ClientOption]
        [PropertyHiddenByValue(nameof(UseFormFont), true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // As in SilverStartFlowButton, the field is passed by ref, so the helper may
                // replace it.
                return this.GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }

            set
            {
                if (value == null)
                {
                    this.buttonFontAttributes = new LabelAttributes();
                }
                else
                {
                    this.buttonFontAttributes = value;
                }

                OnPropertyChanged(nameof(TextFont));
            }
        }

        [PropertyClassification(30, "Alignment", new string[] { "View" })]
        [WritableValue]
        [ClientOption]
        public LabelAlignment LabelAlignment
        {
            get { return alignment; }
            set { this.ChangeProperty(ref this.alignment, value, nameof(LabelAlignment)); }
        }

        [PropertyClassification(40, "Vertical Alignment", new string[] { "View" })]
        [WritableValue]
        [ClientOption]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            set { this.ChangeProperty(ref this.labelVerticalAlignment, value, nameof(LabelVerticalAlignment)); }
            get { return this.labelVerticalAlignment; }

        }


    }


}
