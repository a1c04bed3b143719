/*
 * Video form component built on SilverVideo. It adds a label, either typed in as translatable text
 * or read from form data by LabelDataName, and autoplay and loop switches that both default to
 * true. SetControlValue, ConsumeData and SetServerData each let the base video handle the data
 * first and then call SetLabelValueFromFlow to pick up the label. InputData, ClientData and
 * ControlValues add the label key or pair to the base lists only in dynamic label mode.
 * GetValidationIssues adds one label rule to the base issues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Form.ComponentData.Composite.DisplayControls
{
	public class CompositeVideo : SilverVideo, ICompositeControl, ISilverFormDataConsumer, IDataConsumer, ITranslate, IComponentQuickEdit, IComponentReplacement
	{
		string label;
		string labelDataName;
		bool translate;
		/// <summary>
		/// Holds the label text taken from data in dynamic label mode; ClientData and ControlValues
		/// publish it.
		/// </summary>
		string labelFromData;
		string labelCssClass;
		string controlCssClass;
        bool autoPlay = true;
        bool loop = true;

        public CompositeVideo()
        {
			this.ComponentName = "Video";
			this.defaultComponentName = "Video";
        }

		/// <summary>
		/// Hidden from the property editor; LabelCssClass and ControlCssClass are the visible style
		/// properties.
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

        [PropertyClassification(12, "Auto Play", "Video Data")]
		[WritableValue]
		[ClientOption]
		public bool AutoPlay
        {
            get
            {
                return this.autoPlay;
            }
            set
            {
                this.ChangeProperty(ref this.autoPlay, value, new string[]
                {
                    "AutoPlay"
                });
            }
        }

        [PropertyClassification(13, "Loop", "Video Data")]
		[WritableValue]
		[ClientOption]
		public bool Loop
        {
            get
            {
                return this.loop;
            }
            set
            {
                this.ChangeProperty(ref this.loop, value, new string[]
                {
                    "Loop"
                });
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
		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Label", "Label Properties")]
		[PropertyHiddenByValue("StaticLabel", true)]
		[TranslateValue]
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

		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Label DataName", "Label Properties")]
		[PropertyHiddenByValue("StaticLabel", false)]
		[FormDataPickerEditor(false)]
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

		[WritableValue]
		[PropertyClassification(20, "Translate Text", "View")]
		[PropertyHiddenByValue("StaticLabel", false, true)]
		public virtual bool Translate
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

		public bool CanGenerateLabel
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Unlike the progress bar, no data name is set here; the text goes only to the shared
		/// helper.
		/// </summary>
		public void SetQuickEditValue(string value)
		{
			CompositeControlHelper.SetQuickEditValue(this, value);
		}
		public string EditorWatermark
		{
			get
			{
				return "Set Label Name";
			}
		}

		/// <summary>
		/// An explicit interface implementation, so it can be called only through
		/// IComponentReplacement; it names no properties to merge.
		/// </summary>
		string[] IComponentReplacement.GetMergeProperties()
		{
			return new string[0];
		}

		/// <summary>
		/// Base inputs come first, and a null base list counts as empty. The string label key is
		/// appended only when StaticLabel is false and LabelDataName is set.
		/// </summary>
		public override DataDescription[] InputData
		{
			get
			{
				List<DataDescription> inputData = new List<DataDescription>();
				if(base.InputData != null)
                {
					inputData.AddRange(base.InputData);
                }
				if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
				{
					inputData.Add(new DataDescription(typeof(string), LabelDataName));

				}
				return inputData.ToArray();
			}
		}

		/// <summary>
		/// Stores null when the value under the key is not a string; labelFromData stays unchanged
		/// when the mode is static or the key is absent.
		/// </summary>
		private void SetLabelValueFromFlow(IDictionary<string, object> data)
		{
			if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName) && data.ContainsKey(LabelDataName))
			{
				labelFromData = data[LabelDataName] as string;
			}
		}

		/// <summary>
		/// Base value handling runs before the label is read, the same order that ConsumeData and
		/// SetServerData use.
		/// </summary>
		public override void SetControlValue(FormDataDictionary dataDictionary)
		{
			base.SetControlValue(dataDictionary);
			SetLabelValueFromFlow(dataDictionary);
		}

		public object ConsumeDataReturnValue { get; set; }

		public override void ConsumeData(IDictionary<string, object> data)
		{
			base.ConsumeData(data);
			SetLabelValueFromFlow(data);
		}

		[PropertyHidden]
		public override DataPair[] ClientData
		{
			get
			{
				DataPair[] clientData = base.ClientData;
				// When the base returns no client data, or the label is static or has no data name,
				// the base client data is returned without the label pair, as in ControlValues.
				if (clientData == null || StaticLabel || string.IsNullOrEmpty(LabelDataName))
				{
					return clientData;
				}
				return clientData.Concat(new DataPair[] {
									 new DataPair(this.labelDataName, this.labelFromData),
						})
									.ToArray();
			}
			set
			{
				base.ClientData = value;
			}
		}
		/// <summary>
		/// Base pairs come first, and the label pair follows only in dynamic label mode, so a
		/// static-label video reports exactly the base values.
		/// </summary>
		public override DataPair[] ControlValues
		{
			get
			{
				var concat = new List<DataPair>();
				concat.AddRange(base.ControlValues);

				if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
				{
					concat.Add(new DataPair(this.labelDataName, this.labelFromData));

				}
				return concat.ToArray();

			}
		}
		/// <summary>
		/// Returns true whatever the base call does, after the label has been read from the same
		/// dictionary.
		/// </summary>
		public override bool SetServerData(IDictionary<string, object> serverData)
		{
			base.SetServerData(serverData);
			SetLabelValueFromFlow(serverData);
			return true;
		}

		/// <summary>
		/// Base issues are kept and one label rule is added: static mode needs Label text and
		/// dynamic mode needs LabelDataName. For example, turning StaticLabel off with no data name
		/// chosen adds one fatal issue.
		/// </summary>
		public override ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> validationIssues = new List<ValidationIssue>();
			validationIssues.AddRange(base.GetValidationIssues());

			if (StaticLabel)
			{
				if (string.IsNullOrEmpty(Label))
				{
					validationIssues.Add(new ValidationIssue(Label, "Please Provide Label", null, BreakLevel.Fatal, nameof(Label)));
				}
			} else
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
		/// In a vertical stack, width reports 1, max width infinity and min width 0; the stored
		/// base values stay as set and come back once IsVerticalStack is false.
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
				// Setting the maximum height also forwards the value to SetControlRequestedHeight.
				SetControlRequestedHeight(value);
			}
		}

		/// <summary>
		/// The label's style class is chosen from the CssClassList dropdown, and ControlCssClass is
		/// a separate entry for the control.
		/// </summary>
		[ClientOption]
		[PropertyClassification(0, "Label Css Class", "View")]
		[WritableValue]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string LabelCssClass
		{
			get
			{
				return this.labelCssClass;
			}
			set
			{
				this.labelCssClass = value;
				this.OnPropertyChanged("LabelCssClass");
			}
		}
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
	}
}
