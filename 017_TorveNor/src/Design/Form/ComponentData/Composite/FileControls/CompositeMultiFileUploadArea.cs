/*
 * Wraps an upload-area control with the same two label modes: a fixed, translatable Label, or a
 * string taken from incoming data under LabelDataName when StaticLabel is false. ConsumeData and
 * SetControlValue both let the base load first and then copy the named value into labelFromData.
 * ControlValues and ClientData append that cached value as an extra pair, and InputData declares
 * the name as a string input. Validation demands the label field that matches the current mode.
 * Several dialog, clip, button and progress styling properties are hidden from the property grid,
 * and the width getters report fixed values while IsVerticalStack is true.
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
    public class CompositeMultiFileUploadArea : SilverMultiFileUploadArea, ICompositeControl, ISilverFormDataConsumer, IDataConsumer, ITranslate, IServerDataProvider
	{
        private string label;
        private string labelDataName;
        /// <summary>
        /// Cached label text from the last dictionary containing LabelDataName; it is null until
        /// such data arrives, and a dictionary without the key leaves it unchanged.
        /// </summary>
        private string labelFromData;
        private string labelCssClass;
        /// <summary>
        /// Starts as true, so a new control uses the static Label and is flagged by validation
        /// until Label has a value.
        /// </summary>
        private bool staticLabel = true;

        public CompositeMultiFileUploadArea()
        {
            // The component name and its default start as the same display string.
            this.ComponentName = "Files Upload Area";
            this.defaultComponentName = "Files Upload Area";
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
            set
            {
                // No equality check: every assignment raises the change notification.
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
        #region Notifications Handlers

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // The base consumes the data before the label lookup runs; the lookup writes only
            // labelFromData.
            base.ConsumeData(data);
            SetLabelValueFromFlow(data);
        }

        /// <summary>
        /// Copies the label text out of a dictionary into labelFromData, and skips the work in
        /// static mode or when LabelDataName is null or empty.
        /// </summary>
        private void SetLabelValueFromFlow(IDictionary<string, object> data)
        {
            if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
            {
                // When the key is present, a value that is not a string becomes null through the
                // as cast; when the key is absent, nothing changes.
                if (data.ContainsKey(labelDataName))
                    labelFromData = data[labelDataName] as string;
            }
        }

        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            base.SetControlValue(dataDictionary);
            // Form values pass through the same lookup as flow data, so labelFromData is refreshed
            // by either path.
            SetLabelValueFromFlow(dataDictionary);
        }
        #endregion


        #region FormDesignerMemebers
        /// <summary>
        /// The base values are copied first, with a null base array treated as empty, and the label
        /// pair goes last.
        /// </summary>
        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> list = new List<DataPair>();
                if (base.ControlValues != null) { list.AddRange(base.ControlValues); }
                // Dynamic mode with a name set adds one pair whose value may still be null; for
                // example, one base pair plus the label pair gives a two-element array.
                if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
                {
                    list.Add(new DataPair(labelDataName, labelFromData));
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// Publishes LabelDataName as a string input under the same condition, so data can be
        /// mapped to the label.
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
            // One Fatal issue may follow the base issues: a missing Label in static mode, or a
            // missing LabelDataName in dynamic mode; the field for the inactive mode is ignored.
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
                // A fresh one-element array containing the component id is built on every read.
                return new string[] { this.ComponentId };
            }
        }
        #endregion
        #region Rule Compatibilty

        public override string FromFormRuleDataName(string dataName)
        {
            // The fixed rule name "Composite Label" is turned into the current LabelDataName; any
            // other name is resolved by the base.
            if (dataName == "Composite Label")
            {
                return LabelDataName;
            }
            return base.FromFormRuleDataName(dataName);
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
		public override string DialogHeaderClass
		{
			get { return base.DialogHeaderClass; }
			set { base.DialogHeaderClass = value; }
		}

        [PropertyHidden]
		public override string DialogBodyClass
		{
			get { return base.DialogBodyClass; }
			set { base.DialogBodyClass = value; }
		}
        [PropertyHidden]
		public override string DialogFooterClass
		{
			get { return base.DialogFooterClass; }
			set { base.DialogFooterClass = value; }
		}
        
        [PropertyHidden]
		public override string ClipCssClass
		{
			get { return base.ClipCssClass; }
			set { base.ClipCssClass = value; }
		}

        [PropertyHidden]
		public override string ButtonCssClass
		{
			get { return base.ButtonCssClass; }
			set { base.ButtonCssClass = value; }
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
				// While IsVerticalStack is true the getter reports 1.0 and ignores the stored
				// width; the setter still stores to the base, so the stored width returns when
				// stacking is turned off.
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
				// Vertical stacking reports no upper limit (PositiveInfinity) whatever maximum was
				// stored.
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
                // Vertical stacking reports a minimum of 0.0 regardless of the stored value.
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
				// After the base stores the maximum, the same value is passed to
				// SetControlRequestedHeight.
				this.SetControlRequestedHeight(value);
			}
		}

		#endregion

        #region Rule Compatibilty

        public override string ToFormRuleDataName(string dataName)
        {
            // The current LabelDataName is reported as the fixed rule name "Composite Label"; when
            // LabelDataName is null, a null argument also matches.
            if (dataName == LabelDataName)
            {
                return "Composite Label";
            }
            return base.ToFormRuleDataName(dataName);
        }
        #endregion

        public override void SetQuickEditValue(string value)
        {
            // DataName is set to the quick edit text before the shared helper receives the same
            // text.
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
        /// Produces one FileInfo per FilesInfo entry from the entry's second item plus an id and
        /// size read from its third item.
        /// </summary>
        protected override FileInfo[] GetClientData()
        {
            List<FileInfo> list = new List<FileInfo>();
            foreach (var tup in this.FilesInfo)
            {
                // A FileReference gives Id and Size; every other entry is cast to FileData and
                // gives Id and Length.
                if(tup.Item3 is TorveNor.ServiceLayer.Services.FileReference.FileReference)
                    list.Add(new FileInfo(tup.Item2, ((TorveNor.ServiceLayer.Services.FileReference.FileReference)tup.Item3).Id, ((TorveNor.ServiceLayer.Services.FileReference.FileReference)tup.Item3).Size));
                else
                    list.Add(new FileInfo(tup.Item2, ((TorveNor.Data.DataTypes.FileData)tup.Item3).Id, ((TorveNor.Data.DataTypes.FileData)tup.Item3).Length));
            }
            return list.ToArray();
        }


        /// <summary>
        /// The getter adds the label pair after the base pairs under the same condition as
        /// ControlValues; the setter passes the array to the base untouched, so labelFromData is
        /// not updated from it.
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
        /// The css class for the label is chosen from the CssClassList dropdown, and setting it
        /// raises a change notification like Label.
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
