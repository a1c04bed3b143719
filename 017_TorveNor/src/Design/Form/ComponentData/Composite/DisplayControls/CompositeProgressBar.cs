/*
 * Progress bar form component built on SilverProgress. It adds a numeric value source, a Min/Max
 * range and a label that is either typed in or read from form data. ConsumeData and
 * SetControlValue both fill the label first through SetLabelValueFromFlow and then set
 * ValueObject. ControlValues reads the same fields back as name/value pairs, and InputData
 * declares which data names the component expects. GetValidationIssues checks the range and the
 * label settings, and the size overrides fix the widths while the component sits in a vertical
 * stack.
 */
using Welnotec.Components;
using System;
using System.Collections.Generic;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Utilities.Extensions;
namespace TorveNor.Design.Form.ComponentData.Composite.DisplayControls
{
	public class CompositeProgressBar: SilverProgress, IComponentQuickEdit, IComponentReplacement, ICompositeControl, ISilverFormDataConsumer,  IDataConsumer, ITranslate
	{
        string dataName;
		[PropertyClassification(1, "Data Name", "Progress Data")]
		[FormDataPickerEditor(false)]
		[WritableValue]
		[ClientOption]
		[EmptyStringRule]
		public override string DataName
		{
			get
			{
				return this.dataName;
			}
			set
			{
				if (ChangeProperty(ref this.dataName, value, new string[]
				{
					"DataName"
				}))
				{
				}
				
			}
		}

		int min;

		[ClientOption]
		[PropertyClassification(2, "Min", "Progress Data")]
		[WritableValue]
		public int Min 
		{ 
			get
			{
				return min; 
			}
			set
			{
				if(ChangeProperty(ref this.min, value, new string[]
				{
					"Min"
				}))
				{
				}
			}
		}
		/// <summary>
		/// The default range is 0 to 99, and GetValidationIssues rejects any setting where Min is
		/// not below Max; for example, setting Max to 0 while Min stays 0 gives two fatal issues.
		/// </summary>
		private int max = 99;

		[ClientOption]
		[WritableValue]
		[PropertyClassification(3, "Max", "Progress Data")]
		public int Max 
		{ 
			get
			{
				return max;
			}
			set
			{
				if(ChangeProperty(ref this.max, value, new string[]
				{
					"Max"
				}))
				{
				}
			}
		}

		private bool staticLabel = true;
		[PropertyClassification(0, "Static Input", "Label Properties")]
		[WritableValue]
		[ClientOption]
		public bool StaticLabel
		{
			get
			{
				return this.staticLabel;
			}
			set
			{
				if (ChangeProperty(ref this.staticLabel, value, new string[]
				{
					"StaticLabel"
				}))
				{
				}
			}
		}

		private string label;

		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Label", "Label Properties")]
		[PropertyHiddenByValue("StaticLabel", true)]
		[TranslateValue]
		public string Label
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

		private string labelDataName;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Label Data Name", "Label Properties")]
		[PropertyHiddenByValue("StaticLabel", false)]
		[FormDataPickerEditor(false)]
		public string LabelDataName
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
		/// Holds the label text read from data while StaticLabel is false; SetLabelValueFromFlow
		/// keeps it when the key is absent and sets it to null when the value is not a string.
		/// </summary>
		[PropertyHidden]
		public string labelFromData;

		public CompositeProgressBar()
		{
			this.defaultComponentName = "ProgressBar";
			this.ComponentName = "ProgressBar";
		}

		/// <summary>
		/// Overridden only to hide the inherited class from the property editor; ControlCssClass is
		/// the visible style property.
		/// </summary>
		[PropertyHidden]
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


		private string controlCssClass;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Control Css Class", "View")]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string ControlCssClass
		{
			get
			{
				return this.controlCssClass;
			}
			set
			{
				this.controlCssClass = value;
				this.OnPropertyChanged("ControlCssClass");
			}
		}

		private bool translate;
		[WritableValue]
		[PropertyClassification(1, "Translate Text", "View")]
		public bool Translate
		{
			get
			{
				return translate;
			}
			set
			{
				this.ChangeProperty(ref this.translate, value, new string[]
				{
					"Translate",
				});
			}
		}


		/// <summary>
		/// The label is refreshed first, then the value. A present key whose value type passes
		/// IsNumeric is converted to double, so an int 42 becomes 42.0. A null or non-numeric value
		/// falls back to Min, and a blank DataName or an absent key leaves ValueObject as it was.
		/// </summary>
		public void ConsumeData(IDictionary<string, object> data)
		{
			SetLabelValueFromFlow(data);
			if (!string.IsNullOrWhiteSpace(this.DataName) && data.ContainsKey(DataName))
			{
				var dataGetter = data[DataName];
				this.ValueObject = dataGetter != null && dataGetter.GetType().IsNumeric() ? Convert.ToDouble(dataGetter) : Min;
				
			}
		}

		/// <summary>
		/// Acts only in dynamic label mode with the key present; the as-cast stores null for a
		/// value that is not a string, so a number 5 under the key clears the label.
		/// </summary>
		private void SetLabelValueFromFlow(IDictionary<string, object> data)
		{
			if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName) && data.ContainsKey(LabelDataName))
			{
				labelFromData = data[LabelDataName] as string;
			}
		}

		/// <summary>
		/// Declares the label key as a string input only in dynamic label mode, and the value key
		/// as a double input whenever DataName is not blank; an unconfigured component yields an
		/// empty array.
		/// </summary>
		public DataDescription[] InputData
		{
			get
			{
				List<DataDescription> inputData = new List<DataDescription>();
				if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
				{
					inputData.Add(new DataDescription(typeof(string), LabelDataName));

				}
				if (!string.IsNullOrWhiteSpace(DataName))
				{

					inputData.Add(new DataDescription((QuameVex)typeof(double), DataName, false, false, true));
                }
				return inputData.ToArray();
			}
		}
		/// <summary>
		/// Publishes the value under DataName first and then, in dynamic label mode, the label read
		/// from data; an empty name produces no pair.
		/// </summary>
		[PropertyHidden]
		public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
		{
			get
			{
				List<TorveNor.ServiceLayer.Services.ContextData.DataPair> dataPairs = new List<TorveNor.ServiceLayer.Services.ContextData.DataPair>();
				if(!string.IsNullOrEmpty(DataName))
					dataPairs.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair(DataName, ValueObject));

                if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
                {
					dataPairs.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair(labelDataName, labelFromData));

				}
				return dataPairs.ToArray();
			}
		}
		/// <summary>
		/// The label is read before the empty check, so it is updated even when the call returns
		/// early. Strings that parse as double under the current culture are converted, so "42.5"
		/// becomes 42.5. Other strings and non-string values are stored unchanged, and null leaves
		/// ValueObject untouched.
		/// </summary>
		public override void SetControlValue(FormDataDictionary dataDictionary)
		{
			if (dataDictionary != null)
				SetLabelValueFromFlow(dataDictionary);
			if (dataDictionary == null || dataDictionary.Count == 0)
				return;
			object value = dataDictionary[DataName];
			if (value != null)
			{
               
				double number;
				if (value is string && Double.TryParse(value.ToString(), out number))
				{
					this.ValueObject = number;
				}
				else
				{
					this.ValueObject = value;
				}
			}
		}
		public bool CanGenerateLabel
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// The quick edit text becomes DataName before the shared helper receives the same text.
		/// </summary>
		public void SetQuickEditValue(string value)
		{
			this.DataName = value;
			CompositeControlHelper.SetQuickEditValue(this, value);
		}

		public string EditorWatermark
		{
			get
			{
				return "Set Data Name And Label";
			}
		}
		public string[] GetMergeProperties()
		{
			return new string[0];
		}

		/// <summary>
		/// Range issues come in pairs so that both Min and Max are flagged; Min 50 with Max 50
		/// gives two fatal issues. Exactly one label rule applies: a static label needs Label text,
		/// and a dynamic one needs LabelDataName.
		/// </summary>
		public override ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> validationIssues = new List<ValidationIssue>();
			
			if (Min >= Max)
			{
                validationIssues.Add(new ValidationIssue(Min, "Min cannot be greater than or equal to Max", null, BreakLevel.Fatal, nameof(Min)));
                validationIssues.Add(new ValidationIssue(Max, "Max cannot be less than or equal to Min", null, BreakLevel.Fatal, nameof(Max)));
            }


			if (StaticLabel)
			{
				if (string.IsNullOrEmpty(Label))
				{
					validationIssues.Add(new ValidationIssue(Label, "Please Provide Label", null, BreakLevel.Fatal, nameof(Label)));
				}
			}
			else
			{
				if (string.IsNullOrEmpty(LabelDataName))
				{
					validationIssues.Add(new ValidationIssue(LabelDataName, "Please Provide Label Data Name", null, BreakLevel.Fatal, nameof(LabelDataName)));
				}
			}
			return validationIssues.ToArray();
		}

		[PropertyHiddenByValue("IsVerticalStack", true, true)]
		[ClientOption]
		[PropertyClassification(20, "Height", "Size and Tabs")]
		[WritableValue]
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

		/// <summary>
		/// In a vertical stack, width reports 1, max width infinity and min width 0, while the
		/// stored base values stay as set and return once IsVerticalStack is false.
		/// </summary>
		[ClientOption]
		[PropertyClassification(10, "Width", "Size and Tabs")]
		[WritableValue]
		[PropertyHiddenByValue("IsVerticalStack", true, true)]
		public override double RequestedWidth
		{
			get
			{
				return IsVerticalStack ? 1 : base.RequestedWidth;
			}
			set
			{
				base.RequestedWidth = value;
			}
		}

		[ClientOption]
		[PropertyHiddenByValue("SetMaxSize", true, false)]
		[PropertyClassification(10, "Maximum Width", "Size and Tabs", "Maximum")]
		[WritableValue]
		[PropertyHiddenByValue("IsVerticalStack", true, true)]
		public override double RequestedMaxWidth
		{
			get
			{
				return IsVerticalStack ? Double.PositiveInfinity : base.RequestedMaxWidth;
			}
			set
			{
				base.RequestedMaxWidth = value;
			}
		}

		[ClientOption]
		[PropertyHiddenByValue("SetMinSize", true, false)]
		[PropertyClassification(10, "Minimum Width", "Size and Tabs", "Minimum")]
		[WritableValue]
		[PropertyHiddenByValue("IsVerticalStack", true, true)]
		public override double RequestedMinWidth
		{
			get
			{
				return IsVerticalStack ? 0 : base.RequestedMinWidth;
			}
			set
			{
				base.RequestedMinWidth = value;
			}
		}

		[ClientOption]
		[PropertyHiddenByValue("SetMaxSize", true, false)]
		[PropertyClassification(20, "Maximum Height", "Size and Tabs", "Maximum")]
		[WritableValue]
		public override double RequestedMaxHeight
		{
			get
			{
				return base.RequestedMaxHeight;
			}
			set
			{
				base.RequestedMaxHeight = value;
				// Unlike the other size setters, this one also passes the new maximum on to
				// SetControlRequestedHeight.
				SetControlRequestedHeight(value);
			}
		}
	}
}
