using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.LabelField;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;

namespace TorveNor.Design.Form.ComponentData.Composite.DisplayControls
{
    public class CompositeLabelField : SilverFormComponentBase, ILookAndFeelBasedControl, ISilverFormDataConsumer, IDataConsumer, IComponentQuickEdit, IComponentReplacement
    {
        public CompositeLabelField()
        {
            this.defaultComponentName = "Label";
            // Both names start as "Label" so the name matches the default option.
            this.ComponentName = this.defaultComponentName;
            // A new id is issued per instance; look-and-feel providers are built with this id, so
            // it must exist before SelectedLookAndFeel is first read.
            ComponentId = Guid.NewGuid().ToString();
            this.RequestedWidth = 100;
            this.RequestedHeight = 25;
        }

        /// <summary>
        /// Gets the look and feel options.
        /// </summary>
        /// <value>
        /// The look and feel options.
        /// </value>
        public string[] LookAndFeelOptions
        {
            get => new[] { "Label", "Rich Text" };
        }

        /// <summary>
        /// Gets or sets the type of the selected look and feel.
        /// </summary>
        /// <value>
        /// The type of the selected look and feel.
        /// </value>
        [WritableValue]
        [PropertyClassification(0, "Display As", new[] { "Look And Feel" })]
        [SelectStringEditor("LookAndFeelOptions", SelectStringEditorType.DropdownList, true)]       
        public string SelectedLookAndFeelOption
        {
            // A null backing field reads as "Label", the default option.
            get => this.selectedLookAndFeelOption ?? "Label";
            set
            {
                // Setting the same value again returns early, so no change event is raised and no
                // new provider is built.
                if (this.selectedLookAndFeelOption == value)
                {
                    return;
                }
                if (value == null)
                {
                    // Null is rewritten to "Label" by going through the setter again, which runs
                    // the normal path for that value.
                    this.SelectedLookAndFeelOption = "Label";
                    // The extra change event after the recursive set means a null assignment
                    // raises the event twice.
                    this.OnPropertyChanged(nameof(SelectedLookAndFeelOption));
                    return;
                }

                this.selectedLookAndFeelOption = value;

                this.OnPropertyChanged(nameof(SelectedLookAndFeelOption));

                // Only toggle the visibility of the relative controls if the read is complete.
                // If we are not finished reading from the file, the masked controls might have different values.
                if (this.isReadComplete)
                {
                    // Builds a new provider for the option, replacing the old one and any settings
                    // it held.
                    this.SelectedLookAndFeel = this.GetLookAndFeelByOption(value);
                }
            }
        }

        /// <summary>
        /// The selected look and feel.
        /// </summary>
        private BaseLookAndFeelProvider selectedLookAndFeel;

        /// <summary>
        /// Gets or sets the type of the selected look and feel provider.
        /// </summary>
        /// <value>
        /// The type of the selected look and feel provider.
        /// </value>
        [WritableValue]
        [EmbeddedEditor(HideTopCategory = true)]
        [PropertyClassification(1, "Selected", new[] { "Look And Feel" })]
        [ClientOption]
        public BaseLookAndFeelProvider SelectedLookAndFeel
        {
            // Lazily creates a plain label provider on first read, so this getter never returns
            // null.
            get => this.selectedLookAndFeel ?? (this.selectedLookAndFeel = new LabelLookAndFeelProvider(this.ComponentId));
            set
            {
                this.selectedLookAndFeel = value;                
                this.OnPropertyChanged(nameof(this.SelectedLookAndFeel));
            }
        }
        /// <summary>
        /// Gets the type of the look and feel provider using these types:        
        /// <para />
        ///     Label | <see cref="TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.LabelField.LabelLookAndFeelProvider"/>
        /// <para />
        ///     Rich Text | <see cref="TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.LabelField.RichTextLabelLookAndFeelProvider"/>
        /// </summary>
        /// <param name="option">The option.</param>
        /// <returns></returns>
        public BaseLookAndFeelProvider GetLookAndFeelByOption(string option)
        {
            BaseLookAndFeelProvider provider;
            switch (option)
            {
                case "Rich Text":
                    provider = new RichTextLabelLookAndFeelProvider(this.ComponentId);
                    break;
                // "Label" falls through to default, so any unknown option also gets a plain label
                // provider.
                case "Label":

                default:
                    provider = new LabelLookAndFeelProvider(this.ComponentId);
                    break;
            }
            return provider;
        }

        /// <summary>
        /// Sets the quick edit.
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetQuickEditValue(string value)
        {
            var quickEdit = this.SelectedLookAndFeel as IComponentQuickEdit;
            if (quickEdit != null)
            {
                quickEdit.SetQuickEditValue(value);
            }
            // The component name becomes the typed text with the quick name in brackets, for
            // example "Total [Label]" when QuickComponentName is "Label".
            this.ComponentName = value + $" [{this.QuickComponentName}]";            
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance can generate label.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can generate label; otherwise, <c>false</c>.
        /// </value>
        public bool CanGenerateLabel
        {
            get => false;
        }

        /// <summary>
        /// Gets the editor watermark.
        /// </summary>
        public virtual string EditorWatermark
        {
            get
            {
                var quickEdit = this.SelectedLookAndFeel as IComponentQuickEdit;
                if (quickEdit != null)
                {
                    return quickEdit.EditorWatermark;
                }
                return "Set Text";
            }
        }

        /// <summary>
        /// Gets the merge properties.
        /// </summary>
        /// <returns></returns>
        string[] IComponentReplacement.GetMergeProperties()
        {
            return new string[] { };
        }

        /// <summary>
        /// Gets a value indicating whether [show key triggers].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show key triggers]; otherwise, <c>false</c>.
        /// </value>       
        public override bool ShowKeyTriggers
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the validation issues.
        /// </summary>
        /// <returns></returns>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());
            // Issues from the active provider are appended after the base issues.
            issues.AddRange(this.SelectedLookAndFeel.GetValidationIssues());
            return issues.ToArray();
        }


        #region ISilverFormDataConsumer
        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Consumes the data. <para />
        /// Passes the data to the <see cref="SelectedLookAndFeel"/>.
        /// </summary>
        /// <param name="data">The data.</param>
        public void ConsumeData(IDictionary<string, object> data)
        {
            var consumer = this.SelectedLookAndFeel as ISilverFormDataConsumer;
            if (consumer != null)
            {
                consumer.ConsumeData(data);
            }
        }

        /// <summary>
        /// Gets the input data the component will consume
        /// </summary>
        /// <value>
        /// The input data.
        /// </value>
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> desc = new List<DataDescription>();
                var consumer = this.SelectedLookAndFeel as ISilverFormDataConsumer;
                if (consumer != null)
                {
                    desc.AddRange(consumer.InputData);
                }

                return desc.ToArray();
            }
        }
        #endregion

        #region IDataConsumer.SetControlValue
        /// <summary>
        /// Sets the control value.<para />
        /// Passes the value to the underlying <see cref="SelectedLookAndFeel"/>
        /// </summary>
        /// <param name="dataDictionary">The data dictionary.</param>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // Uses the backing field, not the property, so no provider is created here; before one
            // exists the call is skipped.
            IControlValueProvider controlValueProvider = this.selectedLookAndFeel as IControlValueProvider;
            if (controlValueProvider != null)
            {
                // Pass the dictionary along to the underlying control
                controlValueProvider.SetControlValue(dataDictionary);
            }
        }
        #endregion

        #region IDataConsumer.ControlValues
        /// <summary>
        /// Gets the control values.
        /// </summary>
        /// <value>
        /// The control values.
        /// </value>
        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> pairs = new List<DataPair>();
                // Also reads the backing field, so this yields an empty array until a provider has
                // been created.
                IControlValueProvider controlValueProvider = this.selectedLookAndFeel as IControlValueProvider;
                if (controlValueProvider != null)
                {
                    pairs.AddRange(controlValueProvider.ControlValues);
                }
                return pairs.ToArray();
            }
        }
        #endregion

        /// <summary>
        /// Resets the component identifier.
        /// </summary>
        public override void ResetComponentId()
        {
            base.ResetComponentId();
            // Reads through the property, which may create a provider; it is then given the new id
            // so it stays tied to this component.
            var selectedLookAndFeel = this.SelectedLookAndFeel;
            if (selectedLookAndFeel != null)
            {
                selectedLookAndFeel.OwningComponentId = this.ComponentId;
            }
        }       

        private string controlCssClass;
        private string selectedLookAndFeelOption = "Label";

        /// <summary>
        /// Gets or sets the control css class.
        /// </summary>
        /// <value>
        /// The control css class.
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

        #region Tag Properties
        /// <inheritdoc/>
        [ClientOption]
        [PropertyClassification(20, "Height", new[] { "Size and Tabs" })]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        [WritableValue]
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
        [PropertyClassification(10, "Width", new[] { "Size and Tabs" })]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedWidth
        {
            get
            {
                if (this.IsVerticalStack)
                {
                    // In a vertical stack the width reads as 1, unlike the image, which reads 0
                    // there.
                    return 1;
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
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(10, "Maximum Width", new[] { "Size and Tabs", "Maximum" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedMaxWidth
        {
            get
            {
                if (this.IsVerticalStack)
                {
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
        [PropertyHiddenByValue("SetMinSize", true)]
        [PropertyClassification(10, "Minimum Width", new[] { "Size and Tabs", "Minimum" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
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
        [PropertyHiddenByValue("SetMaxSize", true)]
        [PropertyClassification(20, "Maximum Height", new[] { "Size and Tabs", "Maximum" })]
        [WritableValue]
        public override double RequestedMaxHeight
        {
            get => base.RequestedMaxHeight;
            set
            {
                base.RequestedMaxHeight = value;
                SetControlRequestedHeight(value);
            }
        }
        #endregion

        /// <summary>
        /// Gets a value indicating whether [respect tabbing].
        /// </summary>
        /// <value>
        /// <c>true</c> if [respect tabbing]; otherwise, <c>false</c>.
        /// </value>
        [PropertyHidden]
        public override bool RespectTabbing { get => false; }
    }
}
