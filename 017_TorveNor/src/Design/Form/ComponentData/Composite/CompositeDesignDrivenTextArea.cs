/*
 * Configures a form text-area component whose behaviour and data are delegated to a swappable
 * look-and-feel provider, either a plain text area or a rich text area. The option string chosen
 * in the designer selects the provider through GetLookAndFeelByOption. Most data, validation,
 * server-exchange and property members first run the base-class logic, then cast the current
 * provider to an optional interface and add or forward to its result when that cast succeeds. The
 * component keeps only a few settings itself: length limits, font options, watermark text and
 * requested heights. Changing the option clears the data name and the requested heights, so they
 * fall back to the new provider's defaults.
 */
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Utilities.Data;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextArea;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using System.ComponentModel;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using static TorveNor.Utilities.Translation;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    /// <summary>
    /// A class for the Composite Design Driven Text Area
    /// </summary>
    public class CompositeDesignDrivenTextArea : BaseCompositeDataControl<string>, ILookAndFeelBasedControl, IRaiseValueChangeEventOnExit, IDisposable, ICopyTextSourceControl, IControlDataToClientDataConverter, IFormComponent
    {

        /// <summary>
        /// Backing store for SelectedLookAndFeel. It stays null until the property getter first
        /// runs and creates a text-area provider. ControlValues, ProvidedEvents and the DataName
        /// setter read this field directly, so they see null if no provider has been created yet.
        /// </summary>
        private BaseLookAndFeelProvider selectedLookAndFeel;

        /// <summary>
        /// Backing store for Translate, changed through ChangeProperty.
        /// </summary>
        private bool translate;

        private const int MINIMUM_LENGTH = 0;
        private const int MAXIMUM_LENGTH = 65535;

        /// <summary>
        /// A stored maximum of 0 means no limit was set, and the MaximumNumber getter reports
        /// MAXIMUM_LENGTH in its place.
        /// </summary>
        private int maximumNumber;
        private int minimumNumber;

        private bool overrideDefaultFont = false;
        private string defaultFont = "Arial";
        private string defaultFontSize = "16";

        /// <summary>
        /// Watermark text stored on the component itself and changed through ChangeProperty.
        /// </summary>
        private string watermarkText = string.Empty;
        /// <summary>
        /// Starts as "Text Area", which matches the provider the SelectedLookAndFeel getter creates
        /// lazily.
        /// </summary>
        private string selectedLookAndFeelOption = "Text Area";
        /// <summary>
        /// NaN means no explicit height has been set. The RequestedHeight getter then returns the
        /// provider's DefaultHeight, and every change of look-and-feel option resets this field to
        /// NaN.
        /// </summary>
        private double requestedHeight = Double.NaN;
        /// <summary>
        /// Same NaN convention as requestedHeight, used by RequestedMinHeight and reset on each
        /// option change.
        /// </summary>
        private double requestedMinimumHeight = Double.NaN;
        /// <summary>
        /// Default constructor for the class
        /// </summary>
        public CompositeDesignDrivenTextArea()
        {
            // Both the default name and the current name start as "TextArea".
            this.defaultComponentName = "TextArea";
            this.ComponentName = "TextArea";
            // Each instance gets a fresh GUID. Each provider created afterwards, whether lazily or
            // through GetLookAndFeelByOption, receives this id in its constructor.
            this.ComponentId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Returns the different look and feel options for the Composite Design Driven Text Area
        /// </summary>
        public string[] LookAndFeelOptions
        {
            // A new array is built on each read. The two strings must match the cases in
            // GetLookAndFeelByOption and the "Rich Text Area" comparisons in validation and in the
            // PropertyHiddenByValue attributes.
            get => new[] { "Text Area", "Rich Text Area" };
        }

        /// <summary>
        /// The designer shows this as a dropdown filled from LookAndFeelOptions, and autoRefresh
        /// redraws the grid after a pick because other properties hide or show based on the value.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Display As", new string[1] { "Look And Feel" })]
        [SelectStringEditor("LookAndFeelOptions", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, autoRefresh: true)]
        /// <summary>
        /// Get/Set the name of the selected look and feel option
        /// </summary>
        public string SelectedLookAndFeelOption
        {
            // A null backing field is reported as "Text Area", so callers never see null.
            get => selectedLookAndFeelOption ?? "Text Area";
            set
            {
                // Assigning the current value returns at once, so no notification is raised and
                // the data name and heights are kept.
                if (selectedLookAndFeelOption == value)
                    return;
                // Null is turned into a recursive assignment of "Text Area". That inner call
                // stores the value, notifies and resets state. The outer call then raises a second
                // notification and repeats the resets. If the field already holds "Text Area", the
                // inner call returns at the equality check.
                if(value == null)
                {
                    SelectedLookAndFeelOption = "Text Area";
                    OnPropertyChanged("SelectedLookAndFeelOption");
                }
                else
                {
                    selectedLookAndFeelOption = value;
                    OnPropertyChanged("SelectedLookAndFeelOption");
                    // The provider is replaced only after isReadComplete is set. While stored
                    // configuration is still loading, only the option string is recorded, and the
                    // separately stored SelectedLookAndFeel is left in place.
                    if (isReadComplete)
                    {
                        // A brand-new provider is created here, so settings held by the previous
                        // provider are not carried over.
                        SelectedLookAndFeel = GetLookAndFeelByOption(value);
                    }
                }
                // The DataName setter writes through the backing field, which by now refers to any
                // newly created provider, so the new provider starts with no data name. Resetting
                // the heights to NaN makes both height getters fall back to that provider's
                // DefaultHeight.
                this.DataName = null;
                requestedHeight = Double.NaN;
                requestedMinimumHeight = Double.NaN;
            }
        }

        [WritableValue]
        [EmbeddedEditor(HideTopCategory = true)]
        [PropertyClassification(1, "Selected", new string[1] { "Look And Feel" })]
        [ClientOption]
        /// <summary>
        /// Get/Set the Selected Look And Feel (TextAreaLookAndFeelProvider or RichTextAreaLookAndFeelProvider)
        /// </summary>
        public BaseLookAndFeelProvider SelectedLookAndFeel
        {
            // Lazily creates a plain text-area provider on first read, so this getter never
            // returns null.
            get => selectedLookAndFeel ?? (selectedLookAndFeel = new TextAreaLookAndFeelProvider(this.ComponentId));
            set
            {
                // IsWatermarkVisible and IsTranslateVisible are computed from the provider, so
                // their change is announced along with the provider itself.
                selectedLookAndFeel = value;
                OnPropertyChanged("SelectedLookAndFeel");
                OnPropertyChanged("IsWatermarkVisible");
                OnPropertyChanged("IsTranslateVisible");
                // This reads through the getter, so assigning null results in a new default
                // text-area provider being created and subscribed here.
                INotifyPropertyChanged notifyPropertyChanged = SelectedLookAndFeel;
                if (notifyPropertyChanged != null)
                {
                    // Removing before adding keeps the handler attached only once when the same
                    // provider is assigned again.
                    notifyPropertyChanged.PropertyChanged -= OnWatermarkVisibilityChanged;
                    notifyPropertyChanged.PropertyChanged += OnWatermarkVisibilityChanged;
                }
            }
        }


        #region Get Look And Feel By Option

        /// <summary>
        /// Get the look and feel provider based on the option selected
        /// </summary>
        /// <param name="option">selected look and feel option</param>
        /// <returns></returns>
        private BaseLookAndFeelProvider GetLookAndFeelByOption(string option)
        {
            // Any unknown option falls back to a plain text area, the same result as "Text Area".
            switch (option)
            {
                case "Text Area":
                    return new TextAreaLookAndFeelProvider(this.ComponentId);
                case "Rich Text Area":
                    return new RichTextAreaLookAndFeelProvider(this.ComponentId);
                default:
                    return new TextAreaLookAndFeelProvider(this.ComponentId);
            }
        }

        #endregion Get Look And Feel By Option

        /// <summary>
        /// This method checks for the validity of the control and its properties
        /// </summary>
        /// <returns>An array of validation issues</returns>
        public override ValidationIssue[] GetValidationIssues()
        {
            // Starts from the base-class issues and appends this component's checks, then the
            // provider's issues last.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());

            // MaximumNumber reports 65535 when unset. For example, min 10 with no max gives 10 >=
            // 65535, which is false, so no issue. Min 10 with max 10 adds both fatal issues, one
            // tied to each property name.
            if (MinimumNumber >= MaximumNumber)
            {
                issues.Add(new ValidationIssue(MaximumNumber, "Maximum Length cannot be less than or equal to Minimum Length", null, BreakLevel.Fatal, "MaximumNumber"));
                issues.Add(new ValidationIssue(MinimumNumber, "Minimum Length cannot be greater than or equal to Maximum Length", null, BreakLevel.Fatal, "MinimumNumber"));
            }

            // Font and height checks apply only to the rich text option. The length limits above
            // are checked for both options even though the grid hides them for rich text.
            if (SelectedLookAndFeelOption == "Rich Text Area")
            {
                if (this.OverrideDefaultFont)
                {
                    // Only null counts as missing. The font and size fields start as "Arial" and
                    // "16", so this fires only after they are explicitly cleared.
                    if (this.DefaultFont == null)
                        issues.Add(new ValidationIssue(this.DefaultFont, "Default Font must be specified", "", BreakLevel.Fatal, "DefaultFont"));
                    if (this.DefaultFontSize == null)
                        issues.Add(new ValidationIssue(this.DefaultFontSize, "Default Font Size must be specified", "", BreakLevel.Fatal, "DefaultFontSize"));
                }
                // When the height is NaN, RequestedMinHeight and RequestedMaxHeight may resolve to
                // provider defaults, so these warnings can appear even if the user never entered a
                // height. They are warnings, not fatal issues.
                if (IsVerticalStack)
                {
                    if (this.RequestedMinHeight < 350)
                    {
                        issues.Add(new ValidationIssue(this.RequestedMinHeight, "A Minimum Height of less than 350 is not recommended", "", BreakLevel.Warning, "RequestedMinHeight"));
                    }
                    if (this.RequestedMaxHeight < 350)
                    {
                        issues.Add(new ValidationIssue(this.RequestedMaxHeight, "A Maximum Height of less than 350 is not recommended", "", BreakLevel.Warning, "RequestedMaxHeight"));
                    }
                }
            }

            // Provider issues are added only when the provider implements IValidationSource.
            var validationControl = SelectedLookAndFeel as IValidationSource;
            if (validationControl != null)
                issues.AddRange(validationControl.GetValidationIssues());
            return issues.ToArray();
        }

        /// <summary>
        /// This method checks for the validity of the control and its properties at run time
        /// </summary>
        /// <returns>An array of validation issues</returns>
        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // Runtime checks combine the base issues, the provider's own runtime issues, and the
            // length limits applied to the entered value.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues());

            var lookAndFeelValidationProvider = SelectedLookAndFeel as IRuntimeValidationProvider;
            if (lookAndFeelValidationProvider != null)
                issues.AddRange(lookAndFeelValidationProvider.GetRuntimeValidationIssues());

            // Length limits are enforced only when the provider derives from
            // BaseTextAreaLookAndFeelProvider, because only then is a Value available here.
            var selectedLookandFeel = SelectedLookAndFeel as BaseTextAreaLookAndFeelProvider;
            if (selectedLookandFeel != null)
            {
                // A null value becomes an empty string, so a required minimum still triggers. For
                // example, min 3 with a null value gives length 0, which is less than 3, so a
                // fatal issue is raised.
                string value = Convert.ToString(selectedLookandFeel.Value) ?? string.Empty;
                // Example: min 3 with "ab" gives 2 < 3, so a fatal issue is raised. "abc" passes.
                if (value.Length < MinimumNumber)
                {
                    // The message template is translated before DataName and the limit are
                    // inserted into it.
                    issues.Add(new ValidationIssue(this, String.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must have minimum {1} characters.", false), DataName, MinimumNumber), null, BreakLevel.Fatal));
                }
                // With no maximum set, the limit is 65535, so a 65536-character value fails and a
                // 65535-character one passes.
                if (value.Length > MaximumNumber)
                {
                    issues.Add(new ValidationIssue(this, String.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must have less than or equals to {1} characters.", false), DataName, MaximumNumber), null, BreakLevel.Fatal));
                }
            }
            return issues.ToArray();
        }

        /// <summary>
        /// Input data descriptions. The order of these descriptions must match the order of descriptions in the OutputData property.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                // Base descriptions come first and the provider's follow. The summary above
                // requires this order to match OutputData.
                List<DataDescription> result = new List<DataDescription>();
                result.AddRange(base.InputData);
                if (SelectedLookAndFeel is IDataConsumer)
                {
                    result.AddRange((SelectedLookAndFeel as IDataConsumer).InputData);
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// This method is called when the control is connected to an incoming path from another element. Use this 
        /// method to initialize the control with any incoming data that it may need.
        /// </summary>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            // Base consumption runs first, then the same dictionary is handed to the provider if
            // it accepts form data.
            base.ConsumeData(data);
            if (SelectedLookAndFeel is ISilverFormDataConsumer)
                (SelectedLookAndFeel as ISilverFormDataConsumer).ConsumeData(data);
        }


        /// <summary>
        /// Get all server state data as object
        /// </summary>
        /// <returns>data pair array of server state</returns>
        public DataPair[] GetServerStateData()
        {
            // Returns an empty array, never null, when the provider is not a converter or its own
            // result is null.
            List<DataPair> serverState = new List<DataPair>();

            var controlDataToClientDataConverter = SelectedLookAndFeel as IControlDataToClientDataConverter;
            if (controlDataToClientDataConverter != null)
            {
                var data = controlDataToClientDataConverter.GetServerStateData();
                if (data != null)
                {
                    serverState.AddRange(data);
                }
            }

            return serverState.ToArray();
        }


        /// <summary>
        /// Set all server state data as object
        /// This method is for server to client data communication
        /// </summary>
        /// <param name="serverStateData">data dictionary</param>
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // Without a converter provider, the incoming server state is ignored.
            var controlDataToClientDataConverter = SelectedLookAndFeel as IControlDataToClientDataConverter;
            if (controlDataToClientDataConverter != null)
            {
                controlDataToClientDataConverter.SetServerStateData(serverStateData);
            }
        }

        /// <summary>
        /// Set the intended client data dictionary converting
        /// It should convert the client serverData object generated inside React  to one or more data value which are used in other components
        /// </summary>
        /// <param name="serverData">server object (generated inside React) which are assiciated with this control</param>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            //super call for differnt label location on the form, like left
            this.SetLabelValueFromFlow(serverData);

            // After the label value is applied, the provider receives the data and returns any
            // events to raise. Events are raised only when the list is non-empty.
            var controlDataToClientEventProvider = SelectedLookAndFeel as IControlDataToClientDataEventsProvider;
            if (controlDataToClientEventProvider != null)
            {
                var events = controlDataToClientEventProvider.SetServerDataAndGetEvents(serverData);
                if (events.IsNotEmpty())
                {
                    RaiseControlEvents(events);
                }
            }
            // The result is true in every case, including when no provider handled the data.
            return true;
        }

        /// <summary>
        /// Get the server data dictionary converting
        /// It should convert one or more data value which are sent by the other component to one data object which is sent to the client
        /// </summary>
        public IDictionary<string, object> GetServerData()
        {
            // Returns null when the provider is not a converter, unlike GetServerStateData, which
            // returns an empty array.
            var controlDataToClientDataConverter = SelectedLookAndFeel as IControlDataToClientDataConverter;
            if (controlDataToClientDataConverter != null)
            {
                return controlDataToClientDataConverter.GetServerData();
            }
            return null;
        }



        /// <summary>
        /// Client data pairs(basically To client)
        /// </summary>
        [TorveNor.Design.Properties.PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                List<DataPair> result = new List<DataPair>();
                // The label pair goes first and only when labelFromData has text. The provider's
                // pairs follow it.
                if (!string.IsNullOrEmpty(labelFromData))
                {
                    result.Add(new DataPair(LabelDataName, labelFromData));
                }

                if (SelectedLookAndFeel is IControlDataToClientDataConverter)
                {
                    var clientDataProvider = (SelectedLookAndFeel as IControlDataToClientDataConverter);
                    result.AddRange(clientDataProvider.ClientData);
                }

                return result.ToArray();
            }
            set
            {
                // The whole array is passed to the provider as is. The setter does not take the
                // label pair back out of it.
                if (SelectedLookAndFeel is IControlDataToClientDataConverter)
                {
                    (SelectedLookAndFeel as IControlDataToClientDataConverter).ClientData = value;
                }
            }
        }

        /// <summary>
        /// This method is called to pass in the original value for the form control (used when consuming form data at runtime)
        /// </summary>
        /// <param name="dataDictionary">the form data dictionary</param>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // Base handling runs first, then the provider loads its own value from the same
            // dictionary.
            base.SetControlValue(dataDictionary);
            IControlValueProvider lookAndFeelBasedValueProvider = SelectedLookAndFeel as IControlValueProvider;
            if (lookAndFeelBasedValueProvider != null)
                lookAndFeelBasedValueProvider.SetControlValue(dataDictionary);
        }

        /// <summary>
        /// Get the control values from the selected look and feel if it has any
        /// </summary>
        public override DataPair[] ControlValues
        {
            get
            {
                var result = new List<DataPair>();
                result.AddRange(base.ControlValues);
                // Reads the backing field rather than the property, so if no provider has been
                // created yet only the base values are returned.
                IControlValueProvider lookAndFeelBasedValueProvider = selectedLookAndFeel as IControlValueProvider;
                if (lookAndFeelBasedValueProvider != null)
                {
                    result.AddRange(lookAndFeelBasedValueProvider.ControlValues);
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Produce data dictionary for the selected look and feel
        /// </summary>
        /// <param name="outcomePath">out put path</param>
        /// <returns></returns>
        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            var result = new Dictionary<string, object>();
            // Data is produced only when outcomePath appears in the required or optional output
            // list. Any other path yields an empty dictionary.
            if ((RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1)
                || (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1))
            {
                var producer = SelectedLookAndFeel as ILookFeelFormDataProducer;
                if (producer != null)
                {
                    foreach (var pair in producer.ProduceData())
                    {
                        // Dictionary.Add throws if the producer yields the same key twice.
                        result.Add(pair.Key, pair.Value);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Provides Outcome scenarios for the control
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var result = new List<OutcomeScenarioData>();
                var producer = SelectedLookAndFeel as ILookFeelFormDataProducer;
                if (producer != null)
                {
                    // This getter pushes the component's required and optional output lists into
                    // the provider before reading its scenarios, so reading it changes provider
                    // state.
                    RequiredOutputPath(RequiredOnOutputs);
                    OptionalOutputPath(OptionalOnOutputs);
                    result.AddRange(producer.OutcomeScenarios);
                }
                return result.ToArray();
            }
        }


        /// <summary>
        /// Translate label to selected language
        /// </summary>
        [WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(20, "Translate Text", new string[] { "Label Properties" })]
        [TorveNor.Design.Properties.PropertyHiddenByValue("StaticLabel", false, true)]
        public override bool Translate { get => this.translate; set => this.ChangeProperty<bool>(ref this.translate, value, "Translate"); }


        /// <summary>
        /// StaticInput lives on the provider. It reads as false, and assignments are dropped
        /// without a notification, when the provider is not a
        /// BaseDataLookAndFeelProvider&lt;string&gt;.
        /// </summary>
        [WritableValue]
        [ClientOption]
        [TorveNor.Design.Properties.PropertyHidden]
        /// <summary>
        /// Get / Set the static input state
        /// By default it is always false, must be override by the look and feel providers when static input are applicable
        /// </summary>
        public override bool StaticInput
        {
            get
            {
                bool result = false;

                // providers need to override the behaviour here
                var lookandfeel = SelectedLookAndFeel as BaseDataLookAndFeelProvider<string>;
                if (lookandfeel != null)
                {
                    result = lookandfeel.StaticInput;
                }

                return result;
            }
            set
            {
                // providers need to override the behaviour here
                var lookandfeel = SelectedLookAndFeel as BaseDataLookAndFeelProvider<string>;
                if (lookandfeel != null)
                {
                    lookandfeel.StaticInput = value;
                    this.OnPropertyChanged("StaticInput");
                }
            }
        }

        /// <summary>
        /// Passes straight through to the base value and is hidden from the property grid.
        /// </summary>
        [WritableValue]
        [TorveNor.Design.Properties.PropertyHidden]
        public override string DefaultValue { get => base.DefaultValue; set => base.DefaultValue = value; }


        /// <summary>
        /// The data name is stored on the provider, so it survives only as long as that provider
        /// does. Changing the look-and-feel option clears it.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Data Name", new string[] { "Look And Feel" })]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        /// <summary>
        /// Get / Set the name of the data from look and feel providers which is same for all look and feel options
        /// </summary>
        public override string DataName
        {
            // Returns null when the provider does not implement ISilverFormDataName.
            get
            {
                string result = null;

                // providers need to override the behaviour here
                var formDataName = SelectedLookAndFeel as ISilverFormDataName;
                if (formDataName != null)
                {
                    result = formDataName.DataName;
                }
                return result;
            }
            // The setter uses the backing field, so a name assigned before any provider exists is
            // dropped, though DataName is still announced as changed.
            set
            {
                // providers need to override the behaviour here
                var formDataName = selectedLookAndFeel as ISilverFormDataName;
                if (formDataName != null)
                {
                    formDataName.DataName = value;
                }
                OnPropertyChanged("DataName");
            }
        }

        /// <summary>
        /// Copies an output-path list onto the provider when it produces form data.
        /// OutcomeScenarios calls this helper with RequiredOnOutputs.
        /// </summary>
        private void RequiredOutputPath(string[] value)
        {
            var formDataProducer = SelectedLookAndFeel as ILookFeelFormDataProducer;
            if (formDataProducer != null)
            {
                formDataProducer.RequiredOnOutputs = value;
            }

        }

        /// <summary>
        /// The counterpart for optional output paths, also called from OutcomeScenarios.
        /// </summary>
        private void OptionalOutputPath(string[] value)
        {
            var formDataProducer = SelectedLookAndFeel as ILookFeelFormDataProducer;
            if (formDataProducer != null)
            {
                formDataProducer.OptionalOnOutputs = value;
            }
        }

        /// <summary>
        /// Shown only when the text-area option is selected. The value is not range-checked here,
        /// and ordering against MinimumNumber is reported by GetValidationIssues.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Maximum Length", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue("SelectedLookAndFeelOption", "Rich Text Area", true)]
        /// <summary>
        /// Get / Set the maximum character limit (the maximum character which can be input in control)
        /// </summary>
        public int MaximumNumber
        {
            get
            {
                // Example: the stored value 0 reads as 65535, and 500 reads as 500. A negative
                // value is returned unchanged.
                if (maximumNumber == 0)
                    return MAXIMUM_LENGTH;
                else
                    return maximumNumber;
            }
            set
            {
                maximumNumber = value;
                OnPropertyChanged("MaximumNumber");
            }
        }

        /// <summary>
        /// Stored as given with no range check. The runtime check compares the value's length
        /// against it.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(8, "Minimum Length", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue("SelectedLookAndFeelOption", "Rich Text Area", true)]
        /// <summary>
        /// Get / Set the minimum character limit (the required minimum character which can be enter  in control)
        /// </summary>
        public int MinimumNumber
        {
            get
            {
                return minimumNumber;
            }
            set
            {
                minimumNumber = value;
                OnPropertyChanged("MinimumNumber");
            }
        }


        /// <summary>
        /// Shown only for the rich text option. It controls whether DefaultFont and DefaultFontSize
        /// are shown and validated.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("SelectedLookAndFeelOption", "Rich Text Area", false)]
        [PropertyClassification(2, "Override Default Font", new string[] { "Look And Feel" })]
        /// <summary>
        /// Get/Set flag if user wants to override the default preference
        /// </summary>
        public bool OverrideDefaultFont
        {
            get => overrideDefaultFont;
            set
            {
                overrideDefaultFont = value;
                OnPropertyChanged("OverrideDefaultFont");
            }
        }

        /// <summary>
        /// Choices come from EditorFonts. Null counts as a validation issue only when the option is
        /// rich text and OverrideDefaultFont is true.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("SelectedLookAndFeelOption", "Rich Text Area", false)]
        [PropertyHiddenByValue("OverrideDefaultFont", true, false)]
        [PropertyClassification(3, "Default Font", new string[] { "Look And Feel" })]
        [SelectStringEditor("EditorFonts", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, autoRefresh: true)]
        /// <summary>
        /// Get/Set the default font which will appear when the component is rendered
        /// </summary>
        public string DefaultFont
        {
            get => defaultFont;
            set
            {
                defaultFont = value;
                OnPropertyChanged("DefaultFont");
            }
        }

        /// <summary>
        /// Choices come from EditorFontsSize and are kept as strings, not numbers.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("SelectedLookAndFeelOption", "Rich Text Area", false)]
        [PropertyClassification(4, "Default Font Size", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue("OverrideDefaultFont", true, false)]
        [SelectStringEditor("EditorFontsSize", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, autoRefresh: false)]
        /// <summary>
        /// Get/Set the default font size which will appear when the component is rendered
        /// </summary>
        public string DefaultFontSize
        {
            get => defaultFontSize;
            set
            {
                defaultFontSize = value;
                OnPropertyChanged("DefaultFontSize");
            }
        }

        /// <summary>
        /// The SelectStringEditor on DefaultFont finds this list by the property name
        /// "EditorFonts". A new array is built on each read.
        /// </summary>
        [PropertyHidden(true)]
        /// <summary>
        /// Get a list of fonts which can appear when the component is rendered
        /// </summary>
        public String[] EditorFonts => new[] { "Roboto", "Arial", "Comic Sans MS", "Courier New", "Lucida Grande", "Times New Roman", "Trebuchet MS", "Verdana" };

        /// <summary>
        /// Found by name from DefaultFontSize's editor. The values are point-size strings.
        /// </summary>
        [PropertyHidden(true)]
        /// <summary>
        /// Get a list of font sizes which can appear when the component is rendered
        /// </summary>
        public String[] EditorFontsSize => new[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };

        /// <summary>
        /// Text is an alias for the provider's DefaultValue and is not stored on this component.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        /// <summary>
        /// Gets/Sets the default text of the control
        /// </summary>
        public String Text
        {
            // Reads as an empty string when the provider is not text-area based.
            get
            {
                var lookandfeel = SelectedLookAndFeel as BaseTextAreaLookAndFeelProvider;
                if (lookandfeel != null)
                {
                    return lookandfeel.DefaultValue;
                }
                else
                {
                    return string.Empty;
                }
            }
            // The change notification is raised even when no text-area provider takes the value.
            set
            {
                var lookandfeel = SelectedLookAndFeel as BaseTextAreaLookAndFeelProvider;
                if (lookandfeel != null)
                {
                    lookandfeel.DefaultValue = value;
                }
                this.OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// False unless the provider supports quick editing. The local variable shadows the field
        /// of the same name.
        /// </summary>
        public override bool CanGenerateLabel
        {
            get
            {
                bool result = false;
                IComponentQuickEdit selectedLookAndFeel = SelectedLookAndFeel as IComponentQuickEdit;
                if (selectedLookAndFeel != null)
                {
                    result = selectedLookAndFeel.CanGenerateLabel;
                }
                return result;
            }
        }

        /// <summary>
        /// The helper applies the quick-edit value first, then the same string becomes the data
        /// name on the provider.
        /// </summary>
        public override void SetQuickEditValue(string value)
        {
            CompositeControlHelper.SetQuickEditValue(this, value);
            this.DataName = value;
        }

        /// <summary>
        /// Empty unless the provider supports quick editing.
        /// </summary>
        public override string EditorWatermark
        {
            get
            {
                string result = "";
                IComponentQuickEdit selectedLookAndFeel = SelectedLookAndFeel as IComponentQuickEdit;
                if (selectedLookAndFeel != null)
                {
                    result = selectedLookAndFeel.EditorWatermark;
                }
                return result;
            }
        }



        /// <summary>
        /// A plain auto-property sent to the client as an option. Nothing in this class reads it.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new string[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }



        /// <summary>
        /// When the label is not static, the rule-side name "Composite Label" maps to this
        /// control's label data name. Any other name is converted by the provider, or returned
        /// unchanged when it cannot convert.
        /// </summary>
        public override string FromFormRuleDataName(string dataName)
        {
            if (!StaticLabel && dataName == "Composite Label")
                return LabelDataName;

            IFormRuleDataNameConverter dataNameConverter = SelectedLookAndFeel as IFormRuleDataNameConverter;

            if (dataNameConverter != null)
                return dataNameConverter.FromFormRuleDataName(dataName);
            else
                return dataName;
        }

        /// <summary>
        /// The inverse of FromFormRuleDataName. Keeping the two mappings symmetric lets rule names
        /// round-trip.
        /// </summary>
        public override string ToFormRuleDataName(string dataName)
        {
            if (!StaticLabel && dataName == LabelDataName)
                return "Composite Label";

            IFormRuleDataNameConverter dataNameConverter = SelectedLookAndFeel as IFormRuleDataNameConverter;

            if (dataNameConverter != null)
                return dataNameConverter.ToFormRuleDataName(dataName);
            else
                return dataName;
        }

        /// <summary>
        /// Base behaviour kept, only hidden from the property grid.
        /// </summary>
        [TorveNor.Design.Properties.PropertyHidden]
        public override bool GetRequiredFromInputData
        {
            get => base.GetRequiredFromInputData;
            set => base.GetRequiredFromInputData = value;
        }

        /// <summary>
        /// Sent to the client, and provider-defined when the provider implements
        /// IServerDataProvider.
        /// </summary>
        [PropertyHidden]
        [ClientOption]
        public override string[] ServerDataKeys
        {
            get
            {
                var serverDataProvider = SelectedLookAndFeel as IServerDataProvider;
                if (serverDataProvider != null)
                {
                    return serverDataProvider.ServerDataKeys;
                }
                // Fallback is a single key equal to DataName, which can be null when the provider
                // has no data name.
                return new[] { DataName };
            }
        }



        #region ICopyTextSourceControl implementation

        /// <summary>
        /// False unless the provider is a copy-text source that reports itself copyable.
        /// </summary>
        public bool IsCopyable
        {
            get
            {
                var copyTextSource = SelectedLookAndFeel as ICopyTextSourceLookAndFeelProvider;
                return copyTextSource != null && copyTextSource.IsCopyable;
            }
        }

        #endregion ICopyTextSourceControl implementation

        /// <summary>
        /// Hidden from the grid; stored as a plain auto-property.
        /// </summary>
        [PropertyHidden]
        public override bool OutputOnly { get; set; }


        /// <summary>
        /// The required message comes only from the provider, and assignments here are ignored.
        /// </summary>
        [WritableValue]
        [TorveNor.Design.Properties.PropertyHidden]
        public override string RequiredMessage
        {
            get
            {
                string result = null;

                // providers need to override the behaviour here
                var formDataName = SelectedLookAndFeel as ISilverFormDataName;
                if (formDataName != null)
                {
                    result = formDataName.RequiredMessage;
                }
                return result;
            }
            set
            {
                // gets overriden
            }
        }
        /// <summary>
        /// Read from the provider, and assignments are ignored, as with RequiredMessage.
        /// </summary>
        [TorveNor.Design.Properties.PropertyHidden]
        [WritableValue]
        public override bool OverrideRequiredMessage
        {
            get
            {
                bool result = false;

                // providers need to override the behaviour here
                var formDataName = SelectedLookAndFeel as ISilverFormDataName;
                if (formDataName != null)
                {
                    result = formDataName.OverrideRequiredMessage;
                }
                return result;
            }
            set
            {
                // gets overriden
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when the provider does not implement
        /// ISilverFormDataName.
        /// </summary>
        public override string[] GetDataNames()
        {
            string[] ser = null;

            // providers need to override the behaviour here
            var formDataName = SelectedLookAndFeel as ISilverFormDataName;
            if (formDataName != null)
            {
                ser = formDataName.GetDataNames();
            }
            return ser;
        }

        /// <summary>
        /// Detaches the watermark handler from the current provider only. This reads through the
        /// getter, so a default provider is created first if none exists.
        /// </summary>
        public void Dispose()
        {
            INotifyPropertyChanged notifyPropertyChanged = SelectedLookAndFeel;
            if (notifyPropertyChanged != null)
            {
                notifyPropertyChanged.PropertyChanged -= OnWatermarkVisibilityChanged;
            }
        }

        /// <summary>
        /// Marked for translation and sent to the client. The grid shows it only while
        /// IsWatermarkVisible is true.
        /// </summary>
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [Welnotec.Components.TranslateValue]
        [Welnotec.Components.ClientOption]
        [PropertyClassification(20, "Watermark", new string[] { "View" })]
        [PropertyHiddenByValue(nameof(IsWatermarkVisible), true, false)]
        public virtual string WatermarkText { get => watermarkText; set
            {
                this.ChangeProperty(ref this.watermarkText, value, nameof(WatermarkText));
            }
        }


        /// <summary>
        /// Only the two visibility property names are re-raised from the provider, so the grid can
        /// refresh the watermark and translate fields.
        /// </summary>
        public void OnWatermarkVisibilityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsWatermarkVisible) || e.PropertyName == nameof(IsTranslateVisible))
                OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// True when the provider has no watermark support, so the watermark field stays visible by
        /// default.
        /// </summary>
        [PropertyHidden]
        public bool IsWatermarkVisible
        {
            get
            {
                IWatermarkProvider watermarkProvider = SelectedLookAndFeel as IWatermarkProvider;
                return (watermarkProvider == null || watermarkProvider.IsWatermarkVisible);
            }
        }

        /// <summary>
        /// Same default as IsWatermarkVisible: true unless the provider is a watermark provider
        /// that says otherwise.
        /// </summary>
        [PropertyHidden]
        public bool IsTranslateVisible  //for translatevalue field
        {
            get
            {
                IWatermarkProvider watermarkProvider = SelectedLookAndFeel as IWatermarkProvider;
                return (watermarkProvider == null || watermarkProvider.IsTranslateVisible);
            }
        }

        /// <summary>
        /// Reads the backing field, so it is null both when no provider exists yet and when the
        /// provider supplies no events.
        /// </summary>
        public override TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get
            {
                var provider = selectedLookAndFeel as IControlEventsProvider;
                return provider?.ProvidedEvents;
            }
        }

        /// <summary>
        /// When unset (NaN), the getter returns the provider's DefaultHeight, cast to
        /// BaseTextAreaLookAndFeelProvider. For example, after switching options the height reads
        /// as the new provider's default until a value is assigned.
        /// </summary>
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [Welnotec.Components.ClientOption]
        [PropertyHidden]
        [PropertyClassification(20, "Height", new string[] { "Size and Tabs" })]
        public override double RequestedHeight
        {
            get => (double.IsNaN(this.requestedHeight) ? ((BaseTextAreaLookAndFeelProvider)this.SelectedLookAndFeel).DefaultHeight : this.requestedHeight);
            set
            {
                // The value is stored on the base as well as here, so base layout code and this
                // getter stay in agreement.
                base.RequestedHeight = value;
                this.requestedHeight = value;
                this.OnPropertyChanged(nameof(this.RequestedHeight));
            }
        }

        /// <summary>
        /// Minimum height follows the same NaN fallback to DefaultHeight. It is shown only when
        /// SetMinSize is true, and it feeds the rich text warning below 350.
        /// </summary>
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [Welnotec.Components.ClientOption]
        [PropertyClassification(20, "Minimum Height", new string[] { "Size and Tabs", "Minimum" })]
        [PropertyHiddenByValue("SetMinSize", true, false)]
        public override double RequestedMinHeight
        {
            get => (double.IsNaN(this.requestedMinimumHeight) ? ((BaseTextAreaLookAndFeelProvider)this.SelectedLookAndFeel).DefaultHeight : this.requestedMinimumHeight);
            set
            {
                base.RequestedMinHeight = value;
                this.requestedMinimumHeight = value;
                this.OnPropertyChanged(nameof(this.RequestedMinHeight));
            }
        }
    }
}
