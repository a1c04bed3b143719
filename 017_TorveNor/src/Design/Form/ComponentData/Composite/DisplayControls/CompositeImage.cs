using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form.ComponentData.Composite.DisplayControls
{
    /// <summary>
    /// Serverside object for CompositeImage.
    /// CompositeImage allows you to show an image linked from a link.
    /// </summary>
    /// <seealso cref="SilverImage" />
    /// <seealso cref="ICompositeControl" />
    /// <seealso cref="ISilverFormDataConsumer" />
    /// <seealso cref="IDataConsumer" />
    /// <seealso cref="ITranslate" />
    /// <seealso cref="IComponentQuickEdit" />
    /// <seealso cref="IComponentReplacement" />
    public class CompositeImage : SilverImage, ICompositeControl, ISilverFormDataConsumer, IDataConsumer, ITranslate, IComponentQuickEdit, IComponentReplacement
    {
        /// <summary>
        /// The label.
        /// </summary>
        private string label;

        /// <summary>
        /// The label data name.
        /// </summary>
        private string labelDataName;

        /// <summary>
        /// The translate flag.
        /// </summary>
        private bool translate = false;

        /// <summary>
        /// The transition flag.
        /// </summary>
        private bool transition = true;

        /// <summary>
        /// The label from the form data
        /// </summary>
        private string labelFromData;

        /// <summary>
        /// The static label flag.
        /// </summary>
        private bool staticLabel = true;

        /// <summary>
        /// The label CSS class.
        /// </summary>
        private string labelCssClass;

        /// <summary>
        /// The control css class.
        /// </summary>
        private string controlCssClass;

        #region Constructors
        ///<summary>
        /// The constructor that sets the defaultComponentName to "Image" as well to name the component "Image"
        ///</summary>
        public CompositeImage() : base()
        {
            // Sets both the default name and the current name so a fresh image starts out named
            // "Image" and the base class has the same fallback name.
            this.defaultComponentName = "Image";
            this.ComponentName = "Image";
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the CSS class of the control.
        /// </summary>
        /// <value>
        /// The CSS class of the control.
        /// </value>
        [PropertyHidden]
        public override string CssClass
        {
            get => base.CssClass;
            set
            {
                base.CssClass = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CompositeImage"/> has a transition.
        /// </summary>
        /// <value>
        ///   <c>true</c> if has transition; otherwise, <c>false</c>.
        /// </value>
        [PropertyHidden]
        [ClientOption]
        public bool Transition
        {
            get => this.transition;
            set
            {
                this.transition = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CompositeImage"/> has a static label.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the label is hard-coded in; otherwise, <c>false</c>.
        /// </value>
        [PropertyClassification(0, "Static Input", new[] { "Label Properties" })]
        [WritableValue]
        [ClientOption]
        public bool StaticLabel
        {
            get => this.staticLabel;
            set
            {
                // ChangeProperty raises the change for "StaticLabel", which the designer uses to
                // swap between showing Label and LabelDataName.
                this.ChangeProperty(ref this.staticLabel, value, new[] { "StaticLabel" });
            }
        }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        [ClientOption]
        [TranslateValue]
        [WritableValue]
        [PropertyClassification(1, "Label", new[] { "Label Properties" })]
        [PropertyHiddenByValue("StaticLabel", true)]
        public virtual string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                this.label = value;
                OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Gets or sets the label data name.
        /// </summary>
        /// <value>
        /// The label data name.
        /// </value>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Label DataName", new[] { "Label Properties" })]
        [PropertyHiddenByValue("StaticLabel", false)]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public virtual string LabelDataName
        {
            get
            {
                return labelDataName;
            }
            set
            {
                labelDataName = value;
                OnPropertyChanged("LabelDataName");
            }
        }

        /// <summary>
        /// Gets or sets the translate flag.
        /// </summary>
        /// <value>
        /// The translate flag.
        /// </value>
        [WritableValue]
        [PropertyClassification(20, "Translate Text", new[] { "View" })]
        [PropertyHiddenByValue("StaticLabel", false, true)]
        public virtual bool Translate
        {
            get => this.translate;
            set
            {
                this.ChangeProperty(ref this.translate, value, new[] { "Translate" });
            }
        }
        #endregion

        /// <inheritdoc/>
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> descriptions = new List<DataDescription>();
                if (base.InputData != null)
                {
                    descriptions.AddRange(base.InputData);
                }

                // Only a data-bound label with a chosen data name asks the form for extra input; a
                // static label adds nothing beyond the base inputs.
                if (!this.StaticLabel && !string.IsNullOrEmpty(this.LabelDataName))
                {
                    descriptions.Add(new DataDescription(typeof(string), this.LabelDataName));
                }
                return descriptions.ToArray();
            }
        }

        /// <summary>
        /// Sets the label value from flow.
        /// </summary>
        /// <param name="data">The data.</param>
        private void SetLabelValueFromFlow(IDictionary<string, object> data)
        {
            // Reads the label only when the key is present, so a data set without the label key
            // leaves the previous labelFromData in place rather than clearing it.
            if (!this.StaticLabel && !string.IsNullOrEmpty(this.LabelDataName) && data.ContainsKey(this.LabelDataName))
            {
                // A value that is not a string becomes null here, not an error.
                this.labelFromData = data[this.labelDataName] as string;
            }
        }

        /// <inheritdoc/>
        public override void SetControlValue(TorveNor.Utilities.Data.FormDataDictionary dataDictionary)
        {
            // The base runs first so the image value is set before the label is refreshed from the
            // same dictionary.
            base.SetControlValue(dataDictionary);
            this.SetLabelValueFromFlow(dataDictionary);
        }

        /// <inheritdoc/>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            base.ConsumeData(data);
            this.SetLabelValueFromFlow(data);
        }

        /// <summary>
        /// Gets or sets the client data.
        /// </summary>
        /// <value>
        /// The client data.
        /// </value>
        [PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
        {
            get
            {
                List<TorveNor.ServiceLayer.Services.ContextData.DataPair> pairs = new List<TorveNor.ServiceLayer.Services.ContextData.DataPair>();
                // The label pair is added after the base pairs and only in data-bound mode, with
                // labelFromData possibly null when no data has arrived yet.
                pairs.AddRange(base.ClientData);

                if (!this.StaticLabel && !string.IsNullOrEmpty(this.LabelDataName))
                {
                    pairs.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair(labelDataName, labelFromData));
                }
                return pairs.ToArray();
            }
            set => base.ClientData = value;
        }

        /// <inheritdoc/>
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
        {
            get
            {
                List<TorveNor.ServiceLayer.Services.ContextData.DataPair> pairs = new List<TorveNor.ServiceLayer.Services.ContextData.DataPair>();
                pairs.AddRange(base.ControlValues);

                if (!this.StaticLabel && !string.IsNullOrEmpty(this.LabelDataName))
                {
                    // Same rule as ClientData: the bound label is reported under its data name
                    // only when StaticLabel is false and a name is set.
                    pairs.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair(labelDataName, labelFromData));
                }
                return pairs.ToArray();
            }
        }

        /// <inheritdoc/>
        public override bool SetServerData(IDictionary<string, object> serverData)
        {
            base.SetServerData(serverData);
            SetLabelValueFromFlow(serverData);
            // Always reports success, whatever the base call returned.
            return true;
        }

        /// <inheritdoc/>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());
            // Exactly one of Label or LabelDataName is required, chosen by StaticLabel; an empty
            // value in the active mode is a fatal issue.
            if (this.StaticLabel)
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

        /// <inheritdoc/>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        [PropertyClassification(20, "Height", new[] { "Size and Tabs" })]
        [PropertyHiddenByValue("SizeToImage", false)]
        public override double RequestedHeight
        {
            get => base.RequestedHeight;
            set
            {
                base.RequestedHeight = value;
            }
        }

        /// <inheritdoc/>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        [PropertyClassification(10, "Width", new[] { "Size and Tabs" })]
        [PropertyHiddenByValue("SizeToImage", false)]
        public override double RequestedWidth
        {
            get
            {
                // In a vertical stack the width is forced to 0, so the stored width is ignored
                // there.
                if (this.IsVerticalStack)
                {
                    return 0;
                }
                return base.RequestedWidth;
            }
            set
            {
                base.RequestedWidth = value;
            }
        }

        /// <inheritdoc/>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Maximum Width", new[] { "Size and Tabs", "Maximum" })]
        [PropertyHiddenByValue("SetMaxSize", true)]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        [PropertyHiddenByValue("SizeToImage", false)]
        public override double RequestedMaxWidth {
            get
            {
                if (this.IsVerticalStack)
                {
                    // In a vertical stack there is no width cap, which shows as positive infinity.
                    return Double.PositiveInfinity;
                }
                return base.RequestedMaxWidth;
            }
            set
            {
                base.RequestedMaxWidth = value;
            }
        }

        /// <inheritdoc/>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Minimum Width", new[] { "Size and Tabs", "Minimum" })]
        [PropertyHiddenByValue("SetMinSize", true)]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        [PropertyHiddenByValue("SizeToImage", false)]
        public override double RequestedMinWidth
        {
            get
            {
                if (this.IsVerticalStack)
                {
                    return 0;
                }
                return base.RequestedMinWidth;
            }
            set
            {
                base.RequestedMinWidth = value;
            }
        }

        /// <inheritdoc/>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Maximum Height", new[] { "Size and Tabs", "Maximum" })]
        [PropertyHiddenByValue("SetMaxSize", true)]
        [PropertyHiddenByValue("SizeToImage", false)]
        public override double RequestedMaxHeight
        {
            get => base.RequestedMaxHeight;
            set
            {
                base.RequestedMaxHeight = value;
                // Changing the max height also pushes the value into the requested height of the
                // control.
                SetControlRequestedHeight(value);
            }
        }

        /// <inheritdoc/>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Minimum Height", new[] { "Size and Tabs", "Minimum" })]
        [PropertyHiddenByValue("SetMinSize", true)]
        [PropertyHiddenByValue("SizeToImage", false)]
        public override double RequestedMinHeight
        {
            get => base.RequestedMinHeight;
            set
            {
                base.RequestedMinHeight = value;
                // As with the max height, setting the min height also drives the control's
                // requested height.
                SetControlRequestedHeight(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [set maximum size].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [set maximum size]; otherwise, <c>false</c>.
        /// </value>
        [PropertyClassification(0, "Set Max Size", new[] { "Size and Tabs", "Maximum" })]        
        [PropertyHiddenByValue("SizeToImage", false)]
        [WritableValue]
        public override bool SetMaxSize
        {
            get => base.SetMaxSize;
            set
            {
                base.SetMaxSize = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [set minimum size].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [set minimum size]; otherwise, <c>false</c>.
        /// </value>
        [PropertyClassification(0, "Set Min Size", new[] { "Size and Tabs", "Minimum" })]
        [PropertyHiddenByValue("SizeToImage", false)]
        [WritableValue]
        public override bool SetMinSize
        {
            get => base.SetMinSize;
            set
            {
                base.SetMinSize = value;
            }
        }

        #region Tag Properties

        /// <inheritdoc/>
        [WritableValue]
        [PropertyClassification(1, "Size To Image", new[] { "View" })]
        public override bool SizeToImage
        {
            get
            {
                return base.SizeToImage;
            }
            set
            {
                base.SizeToImage = value;
                // Turning SizeToImage on clears both size limits, since the image's own size then
                // decides; turning it off leaves them as they were.
                if (this.SizeToImage)
                {
                    this.SetMaxSize = false;
                    this.SetMinSize = false;
                }
            }
        }
        #endregion
        #region IComponentQuickEdit, IComponentReplacement
        /// <inheritdoc/>
        public bool CanGenerateLabel
        {
            get => false;
        }

        /// <inheritdoc/>
        public void SetQuickEditValue(string value)
        {
            CompositeControlHelper.SetQuickEditValue(this, value);
            // The helper runs first and then DataName is overwritten with the raw quick edit
            // value.
            this.DataName = value;
        }

        /// <inheritdoc/>
        public string EditorWatermark
        {
            get => "Set Data Name And Label";
        }

        /// <inheritdoc/>
        string[] IComponentReplacement.GetMergeProperties()
        {
            return new string[] { };
        }

        public override bool ShowKeyTriggers
        {
            get
            {
                return false;
            }
        }

        public override TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get
            {
                // The image raises only the value-changed event.
                return new[] { TorveNor.ComponentData.FormTriggerType.ValueChanged };
            }
        }

        /// <summary>
        /// Gets or sets the label CSS class.
        /// </summary>
        /// <value>
        /// The label CSS class.
        /// </value>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Label Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string LabelCssClass
        {
            get => this.labelCssClass;
            set
            {
                this.labelCssClass = value;
                OnPropertyChanged("LabelCssClass");
            }
        }

        /// <summary>
        /// Gets or sets the control CSS class.
        /// </summary>
        /// <value>
        /// The control CSS class.
        /// </value>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Control Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ControlCssClass
        {
            get => this.controlCssClass;
            set
            {
                this.controlCssClass = value;
                OnPropertyChanged("ControlCssClass");
            }
        }
        #endregion
    }
}
