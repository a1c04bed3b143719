/*
 * Wraps a multi-file upload control so its caption comes either from a fixed, translatable Label
 * or, when StaticLabel is false, from a data value named by LabelDataName. Incoming data reaches
 * ConsumeData or SetControlValue. Each lets the base control load first, then copies the named
 * value into labelFromData. ControlValues and ClientData later append that cached value after the
 * base pairs, and InputData declares the same name as a string input. The StaticLabel flag also
 * decides which label field GetValidationIssues demands, and the width getters report fixed values
 * while IsVerticalStack is true.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnotec.Components;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using System.Xml.Serialization;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.FileControls;

namespace TorveNor.Design.Form.ComponentData.Composite.FileControls
{
	public class CompositeMultiFileUpload : SilverMultiFileUpload, ICompositeControl, ISilverFormDataConsumer, IDataConsumer, ITranslate, IServerDataProvider
	{
        private string label;
        private string labelDataName;
        /// <summary>
        /// Last label text read from incoming data; it stays null until a matching key arrives and
        /// keeps its old value when a later dictionary lacks the key.
        /// </summary>
        private string labelFromData;
        private string labelCssClass;

        /// <summary>
        /// The current and default component names start as the same display string.
        /// </summary>
        public CompositeMultiFileUpload()
        {
            this.ComponentName = "Files Upload";
            this.defaultComponentName = "Files Upload";
        }
        #region LabelProperties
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
                this.ChangeProperty(ref this.staticLabel, value, new string[]{"StaticLabel"});
            }

        }
        /// <summary>
        /// Defaults to true, so a new control is in static mode and fails validation until Label is
        /// set.
        /// </summary>
        private bool staticLabel = true;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Label", "Label Properties")]
        [PropertyHiddenByValue("StaticLabel", true, false)]
        [TranslateValue]
        public virtual string Label
        {
            get
            {
                return label;
            }
            // The change notification is raised on every assignment, even when the value is the
            // same.
            set
            {
                label = value;
                OnPropertyChanged("Label");
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Label DataName", "Label Properties")]
        [PropertyHiddenByValue("StaticLabel", false, false)]
        public virtual string LabelDataName
        {
            get
            {
                return labelDataName;
            }
            set
            {
                labelDataName = value;
                this.OnPropertyChanged("LabelDataName");
            }
        }
        #endregion
        #region Visible Properties

        [PropertyHidden]
        public override bool UseFormFont 
        { 
            get { return base.UseFormFont; } 
            set { base.UseFormFont = value; } 
        }

        [PropertyHidden]
        public override LabelAttributes LabelAttributes
        {
            get { return base.LabelAttributes; }
            set { base.LabelAttributes = value; }
        }
        
        [PropertyHidden]
        public override string ProgressBarCssClass
        {
            get { return base.ProgressBarCssClass; }
            set { base.ProgressBarCssClass = value; }
        }
        #endregion
        #region Hidden Layout Properties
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

        [ClientOption]
		[PropertyClassification(10, "Width", "Size and Tabs")]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedWidth
		{
			get
			{
				// While IsVerticalStack is true the stored width is ignored and 1.0 is reported;
				// the setter still writes to the base, so the stored value shows again once
				// stacking is off.
				if (IsVerticalStack) { return 1.0; }
				else { return base.RequestedWidth; }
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
				// Vertical stacking removes the cap: PositiveInfinity is reported whatever maximum
				// was stored.
				if (IsVerticalStack) { return double.PositiveInfinity; }
				else { return base.RequestedMaxWidth; }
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
                // Vertical stacking reports a lower bound of 0.0 regardless of the stored minimum.
                if(IsVerticalStack) { return 0.0; }
                else { return base.RequestedMinWidth; }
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
				// The new maximum is also passed to SetControlRequestedHeight; the base already
				// holds it when that call runs.
				this.SetControlRequestedHeight(value);
			}
		}
		
		#endregion

        #region Notifications Handlers
        public override void ConsumeData(IDictionary<string, object> data)
        {
            // Base data handling runs first; the label lookup that follows only writes
            // labelFromData.
            base.ConsumeData(data);
            SetLabelValueFromFlow(data);
        }

        /// <summary>
        /// Copies label text from a data dictionary into labelFromData, and does nothing in static
        /// mode or when LabelDataName is null or empty.
        /// </summary>
        private void SetLabelValueFromFlow(IDictionary<string, object> data)
        {
            if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
            {
                // A missing key leaves the previous text in place, while a present key whose value
                // is not a string sets labelFromData to null through the as cast.
                if (data.ContainsKey(labelDataName))
                    labelFromData = data[labelDataName] as string;
            }
        }

        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            base.SetControlValue(dataDictionary);
            // Form data goes through the same lookup as flow data, so both paths update
            // labelFromData in the same way.
            SetLabelValueFromFlow(dataDictionary);
        }
        #endregion
        #region FormDesignerMemebers
        /// <summary>
        /// A null base array is treated as empty, and the label pair is placed after the base
        /// pairs.
        /// </summary>
        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> list = new List<DataPair>();
                if (base.ControlValues != null) { list.AddRange(base.ControlValues); }
                // The label pair is added only in dynamic mode with a name set, and its value is
                // null if no data has supplied it yet; for example, two base pairs with
                // StaticLabel false and LabelDataName set give three pairs.
                if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
                {
                    list.Add(new DataPair(labelDataName, labelFromData));
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// Declares the label name as a string input, under the same condition as ControlValues, so
        /// a value can be mapped to it.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> list = new List<DataDescription>();
                if (base.InputData != null) { list.AddRange(base.InputData); }
                if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
                {
                     list.Add(new DataDescription(typeof(string), LabelDataName));
                }
                return list.ToArray();
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> list = new List<ValidationIssue>();
            list.AddRange(base.GetValidationIssues());
            // One Fatal issue may be added to the base issues: static mode requires Label and
            // dynamic mode requires LabelDataName, and the field for the other mode is not
            // checked.
            if (StaticLabel)
            {
                if (string.IsNullOrEmpty(this.Label))
                {
                    list.Add(new ValidationIssue(Label, "Please Provide Label", null, BreakLevel.Fatal, "Label"));
                }
            }
            else
            {
                if (string.IsNullOrEmpty(LabelDataName))
                {
                    list.Add(new ValidationIssue(LabelDataName, "Please Provide Label Data Name", null, BreakLevel.Fatal, "LabelDataName"));
                }
            }
            return list.ToArray();
        }

        #endregion
        #region Server Side Data Model
        [PropertyHidden]
        [ClientOption]
        public string[] ServerDataKeys
        {
            get
            {
                // Each read returns a new one-element array holding the component id.
                return new string[] { this.ComponentId };
            }
        }
        #endregion
        #region Rule Compatibilty

        public override string FromFormRuleDataName(string dataName)
        {
            // The label's data name becomes the fixed rule name "Composite Label", and other names
            // go to the base; if LabelDataName is null, a null argument also matches.
            if (dataName == LabelDataName)
            {
                return "Composite Label";
            }
            return base.FromFormRuleDataName(dataName);
        }

        public override string ToFormRuleDataName(string dataName)
        {
            // The fixed rule name turns back into the current LabelDataName, which may be null or
            // empty.
            if (dataName == "Composite Label")
            {
                return LabelDataName;
            }
            return base.ToFormRuleDataName(dataName);
        }
        #endregion

        /// <summary>
        /// Builds one FileInfo per FilesInfo entry, using the entry's second item as the first
        /// argument and taking id and size from its third item.
        /// </summary>
        protected override FileInfo[] GetClientData()
        {
            List<FileInfo> list = new List<FileInfo>();
            foreach (var tup in this.FilesInfo)
            {
                // A FileReference supplies Id and Size; every other entry is cast to FileData and
                // supplies Id and Length.
                if(tup.Item3 is TorveNor.ServiceLayer.Services.FileReference.FileReference)
                    list.Add(new FileInfo(tup.Item2, ((TorveNor.ServiceLayer.Services.FileReference.FileReference)tup.Item3).Id, ((TorveNor.ServiceLayer.Services.FileReference.FileReference)tup.Item3).Size));
                else
                    list.Add(new FileInfo(tup.Item2, ((TorveNor.Data.DataTypes.FileData)tup.Item3).Id, ((TorveNor.Data.DataTypes.FileData)tup.Item3).Length));
            }
            return list.ToArray();
        }

        public override void SetQuickEditValue(string value)
        {
            // DataName is assigned before the shared helper is called with the same text.
            this.DataName = value;
            CompositeControlHelper.SetQuickEditValue(this, value);
        }

        public override bool CanGenerateLabel
        {
            get { return false; }
        }

        public override string EditorWatermark
        {
            get
            {
                return "Set Data Name And Label";
            }
        }
        /// <summary>
        /// Reading appends the label pair under the same condition as ControlValues, while writing
        /// goes straight to the base, so an assigned label pair is not copied into labelFromData.
        /// </summary>
        [PropertyHidden]
        public override DataPair[] ClientData
        {
            get
            {
                List<DataPair> list = new List<DataPair>();
                if (base.ClientData != null) { list.AddRange(base.ClientData); }
                if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
                {
                    list.Add(new DataPair(labelDataName, labelFromData));
                }
                return list.ToArray();
            }
            set
            {
                base.ClientData = value;
            }
        }

        #region CSS

        /// <summary>
        /// The label's css class is picked from the CssClassList dropdown and is stored and
        /// announced like Label.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Label Css Class", "View", "Css Classes")]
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
        #endregion
    }
}
