/*
 * Defines a file download form component that adds a composite label to the base download control.
 * The label is either the fixed text in Label or, when StaticLabel is false, a string read from
 * incoming data under LabelDataName. ConsumeData and SetControlValue both store that string in
 * labelFromData. ControlValues and ClientData then append it after the base entries, and InputData
 * declares it as a string input. GetValidationIssues requires whichever of Label or LabelDataName
 * the current mode uses, and the form rule name methods translate between the alias "Composite
 * Label" and LabelDataName.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Form.ComponentData.Composite.FileControls.Download
{
	/// <summary>
	/// Each label member checks StaticLabel first, so flipping that flag changes which label value
	/// is validated and whether label data is produced; the value kept for the other mode is not
	/// cleared.
	/// </summary>
	public class CompositeFileDownload : SilverFileDownload, ICompositeControl
	{        
		private string label = null;
		private string labelDataName = null;
        /// <summary>
        /// Holds the label text last read from data under LabelDataName. It stays null until such
        /// data arrives and keeps its old value when a later dictionary lacks the key.
        /// </summary>
        private string labelFromData = null;
        private string labelCssClass = null;
        private string linkCssClass = null;
        private string buttonCssClass = null;

        /// <summary>
        /// Each instance gets a fresh GUID as its component id. The 100 by 55 size goes through the
        /// RequestedWidth and RequestedHeight overrides below into the base values.
        /// </summary>
        public CompositeFileDownload()
		{
			ComponentId = Guid.NewGuid().ToString();
			ComponentName = "File Download";
			RequestedWidth = 100;
			RequestedHeight = 55;
            defaultComponentName = "File Download";
        }
        /// <summary>
        /// Starts true, so a new component uses the fixed Label and contributes no label data until
        /// the flag is turned off.
        /// </summary>
        bool staticLabel = true;

		[PropertyClassification(0, "Static Input", new string[] { "Label Properties" })]
		[WritableValue()]
		[ClientOption]
		public bool StaticLabel
		{
			get { return staticLabel; }
			set
			{
                this.ChangeProperty(ref staticLabel, value, "StaticLabel");
			}
		}

		/// <summary>
		/// Used as the label only while StaticLabel is true, and validation then rejects a null or
		/// empty value.
		/// </summary>
		[ClientOption]
        [WritableValue()]
		[PropertyClassification(1, "Label", new string[] { "Label Properties" })]
		[PropertyHiddenByValue("StaticLabel", true)]
        [Welnotec.Components.TranslateValue]
        public virtual string Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;
				this.OnPropertyChanged("Label");
			}
		}

        /// <summary>
        /// Key under which the dynamic label is read from data and published. Every member below
        /// ignores it while StaticLabel is true or while it is null or empty.
        /// </summary>
        [ClientOption]
        [WritableValue()]
        [PropertyClassification(1, "Label DataName", new string[] { "Label Properties" })]
        [PropertyHiddenByValue("StaticLabel", false)]
        public virtual string LabelDataName
        {
            get
            {
                return this.labelDataName;
            }
            set
            {
                this.labelDataName = value;
                this.OnPropertyChanged("LabelDataName");
            }
        }

        /// <summary>
        /// This override and the two after it only add PropertyHidden and pass values through to
        /// the base unchanged.
        /// </summary>
        [PropertyHidden()]
        public override NorbeTix.UI.Utilities.LabelAttributes LabelAttributes
        {
            get
            {
                return base.LabelAttributes;
            }
            set
            {
                base.LabelAttributes = value;
            }
        }

        [PropertyHidden()]
        public override bool UseFormFont
        {
            get
            {
                return base.UseFormFont;
            }
            set
            {
                base.UseFormFont = value;
            }
        }

        [PropertyHidden()]
        public override string CssClass
        {
            get
            {
                return base.CssClass;
            }
            set
            {
                base.CssClass = value;
            }
        }

        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        [Welnotec.Components.ClientOption()]
        [PropertyClassification(20, "Height", new string[] {
                    "Size and Tabs"})]
        [WritableValue()]
        public override double RequestedHeight
        {
            get
            {
                return base.RequestedHeight;
            }
            set
            {
                    base.RequestedHeight = value;
            }
        }


        [Welnotec.Components.ClientOption()]
        [PropertyClassification(10, "Width", new string[] {
                    "Size and Tabs"})]
        [WritableValue()]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedWidth
        {
            // While IsVerticalStack is true the getter reports 1, but the setter still writes the
            // base value, so the stored width returns once the stack flag is cleared.
            get
            {
                return IsVerticalStack ? 1 : base.RequestedWidth;
            }
            set
            {
                    base.RequestedWidth = value;
            }
        }

        [Welnotec.Components.ClientOption()]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(10, "Maximum Width", new string[] {
                    "Size and Tabs", "Maximum"})]
        [WritableValue()]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedMaxWidth
        {
            // Same pattern as RequestedWidth: vertical stacking reports an unbounded maximum while
            // the stored maximum is kept.
            get
            {
                return IsVerticalStack ? double.PositiveInfinity : base.RequestedMaxWidth;
            }
            set
            {
                base.RequestedMaxWidth = value;
            }
        }

        [Welnotec.Components.ClientOption()]
        [PropertyHiddenByValue("SetMinSize", true, false)]
        [PropertyClassification(10, "Minimum Width", new string[] {
            "Size and Tabs", "Minimum"})]
        [WritableValue()]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedMinWidth
        {
            // Vertical stacking reports a minimum of 0, again without touching the stored value.
            get
            {
                return IsVerticalStack ? 0 : base.RequestedMinWidth;
            }
            set
            {
                base.RequestedMinWidth = value;
            }
        }


        [Welnotec.Components.ClientOption()]
        [PropertyHiddenByValue("SetMaxSize", true)]
        [PropertyClassification(20, "Maximum Height", new string[] {
                    "Size and Tabs", "Maximum"})]
        [WritableValue()]
        public override double RequestedMaxHeight
        {
            get
            {
                return base.RequestedMaxHeight;
            }
            // The base value is stored first, then SetControlRequestedHeight receives the same
            // value.
            set
            {
                base.RequestedMaxHeight = value;
                SetControlRequestedHeight(value);
            }
        }

        /// <summary>
        /// The base consumes the dictionary first, then the dynamic label is picked up from the
        /// same data.
        /// </summary>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            base.ConsumeData(data);
            SetLabelValueFromFlow(data);
        }

        /// <summary>
        /// Example: with StaticLabel false, LabelDataName "Title" and data {Title: "Report"},
        /// labelFromData becomes "Report". A non-string value under Title sets it to null through
        /// the as cast, and a missing key leaves the earlier text.
        /// </summary>
        private void SetLabelValueFromFlow(IDictionary<string, object> data)
        {
            if(!StaticLabel)
            {
                // The empty check reads the property while the lookup reads the field. They hold
                // the same value unless a subclass overrides LabelDataName.
                if(!string.IsNullOrEmpty(this.LabelDataName))
                {
                    if (data.ContainsKey(labelDataName))
                    {
                        this.labelFromData = data[labelDataName] as string;
                    }
                }
            }
        }

        /// <summary>
        /// Same order as ConsumeData: base first, then the label, read here from a form data
        /// dictionary.
        /// </summary>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            base.SetControlValue(dataDictionary);
            SetLabelValueFromFlow(dataDictionary);
        }

        /// <summary>
        /// Builds a new array on each read. The base pairs come first, then one pair for
        /// LabelDataName carrying labelFromData, which is null if no data has supplied it yet.
        /// </summary>
        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> values = new List<DataPair>();
                values.AddRange(base.ControlValues);

                if (!StaticLabel)
                {
                    if(!string.IsNullOrEmpty(this.LabelDataName))
                    {
                        values.Add(new DataPair(labelDataName, this.labelFromData));
                    }
                }

                return values.ToArray();
            }
        }

        [PropertyHidden]
        public override DataPair[] ClientData
        {
            get
            {
                // Unlike ControlValues, this getter treats a null base ClientData as an empty
                // start.
                List<DataPair> clientDataList = new List<DataPair>();

                if(base.ClientData != null)
                    clientDataList.AddRange(base.ClientData);
                
                if (!StaticLabel)
                {
                    if (!string.IsNullOrEmpty(this.LabelDataName))
                    {
                        clientDataList.Add(new DataPair(labelDataName, this.labelFromData));
                    }
                }

                return clientDataList.ToArray();
            }
            // The array goes to the base as given, so an array read from the getter is stored
            // whole, with its appended label pair.
            set
            {
                base.ClientData = value;
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // A null base InputData counts as empty. The extra entry declares LabelDataName as
                // a string input, matching the as string read in SetLabelValueFromFlow.
                List<DataDescription> descs = new List<DataDescription>(base.InputData ?? new DataDescription[0]);

                if (!StaticLabel)
                {
                    if (!string.IsNullOrEmpty(this.LabelDataName))
                    {
                        descs.Add(new DataDescription(typeof(string), this.LabelDataName));
                    }
                }
                return descs.ToArray();
            }
        }
      

        /// <summary>
        /// Base issues come first. Then exactly one label check runs, for Label in static mode or
        /// for LabelDataName otherwise, and each is reported as Fatal against that property's name.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            issues.AddRange(base.GetValidationIssues());

            if (StaticLabel)
            {
                if (string.IsNullOrEmpty(this.Label))
                {
                    issues.Add(new ValidationIssue(this.Label, "Please Provide Label", null, BreakLevel.Fatal, "Label"));
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.LabelDataName))
                {
                    issues.Add(new ValidationIssue(this.LabelDataName, "Please Provide Label Data Name", null, BreakLevel.Fatal, "LabelDataName"));
                }
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Maps the rule alias "Composite Label" to the current LabelDataName in either label mode.
        /// ToFormRuleDataName does the reverse, so a name equal to LabelDataName never reaches the
        /// base mapping.
        /// </summary>
        public override string FromFormRuleDataName(string dataName)
        {
            if(dataName == "Composite Label")
            {
                return this.LabelDataName;
            }
            return base.FromFormRuleDataName(dataName);
        }

        public override string ToFormRuleDataName(string dataName)
        {
            if(dataName == this.LabelDataName)
            {
                return "Composite Label";
            }
            return base.ToFormRuleDataName(dataName);
        }

        /// <summary>
        /// DataName is set before the shared CompositeControlHelper runs with the same value.
        /// </summary>
        public override void SetQuickEditValue(string value)
        {
            this.DataName = value;
            CompositeControlHelper.SetQuickEditValue(this, value);
        }

        public override bool CanGenerateLabel
        {
            get
            {
                return false;
            }
        }

        public override string EditorWatermark
        {
            get
            {
                return "Set Data Name And Label";
            }
        }

        /// <summary>
        /// Stored and announced like the other label properties. The editor offers it as a dropdown
        /// filled from CssClassList.
        /// </summary>
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(1, "Label Css Class", new string[] {
                    "View", "Css Classes"})]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string LabelCssClass
        {
            get
            {
                return labelCssClass;
            }
            set
            {
                labelCssClass = value;
                OnPropertyChanged("LabelCssClass");
            }
        }



        /// <summary>
        /// Visibility in the editor is tied to the ButtonType value Link. ButtonCssClass below is
        /// tied to Button in the same way.
        /// </summary>
        [WritableValue()]
        [PropertyClassification(2, "Link Css Class", new string[] {
                    "View", "Css Classes"})]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption()]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Link)]
        public string LinkCssClass
        {
            get
            {
                return linkCssClass;
            }
            set
            {
                linkCssClass = value;
                OnPropertyChanged("LinkCssClass");
            }
        }


        [WritableValue()]
        [PropertyClassification(2, "Button Css Class", new string[] {
                    "View", "Css Classes"})]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption()]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button)]
        public string ButtonCssClass
        {
            get
            {
                return buttonCssClass;
            }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }






    }
}
