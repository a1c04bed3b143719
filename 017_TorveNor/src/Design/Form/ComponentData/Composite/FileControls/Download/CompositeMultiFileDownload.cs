/*
 * Defines a multi-file download form component with the same composite label handling as the
 * single-file variant. The label is fixed text in Label or, when StaticLabel is false, a string
 * taken from incoming data under LabelDataName. ConsumeData and SetControlValue store that string
 * in labelFromData, which ControlValues, ClientData and InputData append after the base entries.
 * Validation and the "Composite Label" rule alias follow the same mode switch. Each base array
 * read by these properties is checked for null before use.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using System.Collections.Generic;

namespace TorveNor.Design.Form.ComponentData.Composite.FileControls.Download
{
	/// <summary>
	/// StaticLabel decides which label value is validated and whether label data entries exist;
	/// switching it does not clear the other mode's value.
	/// </summary>
	public class CompositeMultiFileDownload : SilverMultiFileDownload, ICompositeControl
	{        
		private string label = null;
		private string labelDataName = null;
        /// <summary>
        /// Last label text read from data. It stays null until data carries LabelDataName, and a
        /// later dictionary without that key leaves it unchanged.
        /// </summary>
        private string labelFromData = null;
        private string labelCssClass = null;
        private string zipButtonCssClass = null;

        /// <summary>
        /// Only the names are set here. The component id and size are left to the base, unlike the
        /// single-file variant, which sets a GUID and a 100 by 55 size.
        /// </summary>
        public CompositeMultiFileDownload()
		{
			ComponentName = "Files Download";
            defaultComponentName = "Files Download";
        }
        /// <summary>
        /// Defaults to true, so the fixed Label is in use and no label data is exchanged until the
        /// flag is turned off.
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
		/// Applies only in static mode, where an empty or null value raises a Fatal validation
		/// issue.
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
        /// Data key for the dynamic label. It is ignored by the data and validation members while
        /// StaticLabel is true, and also when it is null or empty.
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
        /// This override and UseFormFont only add PropertyHidden and defer to the base.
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
            get
            {
                // Vertical stacking reports a width of 1, while the setter keeps writing the base
                // value, so the earlier width comes back when stacking is turned off.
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
            get
            {
                // Reports an unbounded maximum while stacked; the stored maximum is preserved.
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
            get
            {
                // Reports 0 while stacked without changing the stored minimum.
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
            set
            {
                // The base is updated before SetControlRequestedHeight is called with the same
                // value.
                base.RequestedMaxHeight = value;
                SetControlRequestedHeight(value);
            }
        }

        /// <summary>
        /// Base handling runs first, then the label is read from the same dictionary.
        /// </summary>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            base.ConsumeData(data);
            SetLabelValueFromFlow(data);
        }

        /// <summary>
        /// Example: with LabelDataName "Owner" and data {Owner: 42}, the as cast yields null and
        /// labelFromData becomes null. If the key is absent, the previous text stays.
        /// </summary>
        private void SetLabelValueFromFlow(IDictionary<string, object> data)
        {
            if(!StaticLabel)
            {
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
        /// The FormDataDictionary is passed to the same reader as ConsumeData, after the base has
        /// used it.
        /// </summary>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            base.SetControlValue(dataDictionary);
            SetLabelValueFromFlow(dataDictionary);
        }

        /// <summary>
        /// A null base ControlValues is treated as empty. The label pair is appended last and may
        /// carry a null value.
        /// </summary>
        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> values = new List<DataPair>();
                if(base.ControlValues != null)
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
            // Returns a new array each time: base pairs, if any, followed by the label pair in
            // dynamic mode.
            get
            {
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
            // Stores the array as given, including any label pair it holds.
            set
            {
                base.ClientData = value;
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // Starts empty and copies base descriptions only when they exist. In dynamic mode
                // it then adds LabelDataName as a string input.
                List<DataDescription> descs = new List<DataDescription>();

                if(base.InputData != null)
                    descs.AddRange(base.InputData);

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
        /// After the base issues, only the check matching the current mode runs, and it reports
        /// Fatal against "Label" or "LabelDataName".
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
        /// "Composite Label" resolves to LabelDataName even in static mode, where it may be null.
        /// The reverse mapping below checks for LabelDataName before asking the base.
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
        /// Sets DataName and then passes the same value to CompositeControlHelper.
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
        /// Chosen from CssClassList in a dropdown editor; the setter announces the change under its
        /// own name.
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
        /// Editor visibility depends on DownloadZip; the value is only stored and announced here.
        /// </summary>
        [WritableValue()]
        [PropertyClassification(5, "Zip Button Css Class", new string[] {
                    "View", "Css Classes"})]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption()]
        [PropertyHiddenByValue("DownloadZip", false, true)]
        public string ZipButtonCssClass
        {
            get
            {
                return zipButtonCssClass;
            }
            set
            {
                zipButtonCssClass = value;
                OnPropertyChanged("ZipButtonCssClass");
            }
        }






    }
}
