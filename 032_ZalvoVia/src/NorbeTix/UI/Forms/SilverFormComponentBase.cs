using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using Newtonsoft.Json;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;

namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Abstract base class for ineractive components.
    /// All interactive components (other than containers) should inherit from
    /// this class.  It provides basic funcationallity including showing and
    /// hiding, obtaiing the value of the control, dynamically showing properties
    /// in the Component Designer, and readiedo and save funcationality.
    /// </summary>
    [CategoryClassification(-1, "Common Properties")]
    [CategoryClassification(100, "Behavior")]
    [CategoryClassification(101, "View")]
    [CategoryClassification(1001, "Help")]
    [CategoryClassification(1002, "Settings")]
    [CategoryClassification(1003, "Size and Tabs")]
    [CategoryClassification(1, "Size and Tabs", "Tabbing")]
    [CategoryInDialog("Help", Collapsed = true, InDialog = false)]
    [CategoryInDialog("Size and Tabs", Collapsed = false, InDialog = true)]
    [CategoryInDialog("Behavior", Collapsed = true, InDialog = false)]
    [CategoryInDialog("View", Collapsed = true, InDialog = false)]
    [CategoryInDialog("Triggers", Collapsed = true, InDialog = false)]
    public abstract class SilverFormComponentBase : INotifyPropertyChanged, IWritable, IValidationSource, IFormComponent, IBeforeRead, IReadComplete
    {
        /// <summary>
        /// The category name for commn properties.
        /// </summary>
        public const string COMMON_CATEGORY = "Common";
        /// <summary>
        /// Holds the previous name only while the ComponentName change event is raised, and is
        /// cleared right after, so a handler sees the old name during notification and null at all
        /// other times.
        /// </summary>
        private string oldName;
        private string name;
        private int tabOrder;
        /// <summary>
        /// Starts as true, so TabOrder stays hidden in the designer until a component opts out of
        /// the calculated tabbing.
        /// </summary>
        private bool respectTabbing = true; // defaults to true, which existing scenarios relied on

        private bool setMinSize;
        private bool setMaxSize;
        /// <summary>
        /// The default component name taken from derived type.
        /// </summary>
        protected string defaultComponentName;

        /// <summary>
        /// False while the component is being read from storage, so setters can tell loaded values
        /// from designer changes; true for a new component and once reading is done.
        /// </summary>
        protected bool isReadComplete = true;

        /// <summary>
        /// Left null until Read assigns it; the ComponentId getter reports the empty Guid string
        /// while it is null.
        /// </summary>
        private string _componentId;

        /// <summary>
        /// Invoked when a property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Helper method to invoke the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Helper method to simplify updating a property and invoking change events.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="property">The property to update.</param>
        /// <param name="value">The value to set to the property.</param>
        /// <param name="propertiesToUpdate">The list of properties to update.</param>
        /// <returns>Whether or not the value of the property changed.</returns>
        protected bool ChangeProperty<T>(ref T property, T value, params string[] propertiesToUpdate)
        {
            // Object.Equals handles null on either side, so setting null over null raises no
            // events and returns false.
            if (Object.Equals(property, value))
                return false;

            property = value;

            // A null params array is treated as empty, so the value is stored but no change events
            // are raised.
            foreach (string propertyName in propertiesToUpdate ?? new string[0]) OnPropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Use for 'custom' or derived properties needing to emit property changed events
        /// </summary>
        /// <param name="propertyName"></param>
        public void InvokePropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Reads the component from storage.
        /// </summary>
        /// <param name="stream">The stream from which to read.</param>
        public virtual void Read(ReadStream stream)
        {
            // The id is read before the null-or-empty check, so a stored id is kept and a new Guid
            // is minted only when none was stored or it read back empty.
            if (stream.ContainsValue("ComponentId"))
            {
                this.ComponentId = GetComponentidFromStream(stream);
            }
            if (string.IsNullOrEmpty(_componentId))
            {
                // A stored empty Guid reads back as a non-empty string of zeros, so it is kept and
                // does not trigger this replacement.
                this.ComponentId = Guid.NewGuid().ToString();
            }
            // OriginalComponentId is only read when present; otherwise it keeps whatever value it
            // already had.
            if (stream.ContainsValue("OriginalComponentId"))
                this.OriginalComponentId = stream.GetValue<string>("OriginalComponentId");
            
        }

        public virtual void BeforeRead()
        {
            this.isReadComplete = false;
        }

        public virtual void ReadComplete()
        {
            this.isReadComplete = true;
        }

        // Possible to have empty Guid, or full Guid.
        private string GetComponentidFromStream(ReadStream stream)
        {
            try
            {
                // Reading as Guid first returns it in the standard hyphenated form; a value that
                // is not a Guid throws FormatException and is returned as the raw string.
                var guid = stream.GetValue<Guid>("ComponentId");
                return guid.ToString();
            }
            catch (FormatException)
            {
                return stream.GetValue<string>("ComponentId");
            }
        }

        /// <summary>
        /// Saves the component to storage.
        /// </summary>
        /// <param name="stream">The stream to which to write.</param>
        public virtual void Save(WriteStream stream)
        {
            // ComponentId is read through its getter, so an unset id is saved as the empty Guid
            // string rather than null.
            stream.Add("ComponentId", this.ComponentId);
            stream.Add("OriginalComponentId", this.OriginalComponentId);
        }

        /// <summary>
        /// The name of the component instance.
        /// </summary>
        [PropertyHidden]
        public string ComponentId
        {
            // Never returns null, so callers can compare or save the id without a null check.
            get => _componentId ?? Guid.Empty.ToString();
            protected set => _componentId=value;
        }

        [PropertyHidden]
        public string OriginalComponentId { get;set; }

        /// <summary>
        /// Gives the component a new id, as a copy placed on a form needs one of its own.
        /// </summary>
        public virtual void ResetComponentId()
        {
            this.ComponentId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The index same-level tab controlls.
        /// When the form submits the contained controls it will
        /// do so based on this.
        /// </summary>
        [ClientOption]
        [PropertyClassification(1, "Tab Index", "Size and Tabs", "Tabbing")]
        [WritableValue]
        [PropertyHiddenByValue(nameof(RespectTabbing), true)]

        public virtual int TabOrder
        {
            get => tabOrder;
            set
            {
                // Unlike RespectTabbing, an unchanged value raises no event here.
                if (tabOrder == value)
                    return;

                tabOrder = value;
                OnPropertyChanged("TabOrder");
            }
        }

        /// <summary>
        /// Should this control respect the automatically calculated tabbing order? 
        /// Keep in mind tabbing only applies to controls in same container
        /// </summary>
        [PropertyClassification(0, "Respect Tabbing", "Size and Tabs", "Tabbing")]
        [WritableValue]
        public virtual bool RespectTabbing
        {
            get => respectTabbing;
            set
            {
                // Raises the change event even when the value is unchanged.
                respectTabbing = value;
                OnPropertyChanged("RespectTabbing");
            }
        }

        /// <summary>
        /// The label to show in the design time preview
        /// </summary>
        [EmptyStringRule(BreakLevel.Fatal)]
        [WritableValue]
        [PropertyClassification(-10, "Name", "Common Properties")]
        public virtual string ComponentName
        {
            get
            {
                // The default name is computed lazily from the runtime type and cached. For
                // example, a type named SilverTextBox gets the name "TextBox".
                if (name == null)
                    name = this.GetType().Name.Replace("Silver", "");
                return name;
            }
            set
            {
                if (name == value)
                    return;

                // oldName is set before the event is raised and cleared after it, so it is only
                // non-null while handlers run.
                oldName = name;
                name = value;
                OnPropertyChanged("ComponentName");
                oldName = null;
            }
        }

        /// <summary>
        /// The default name the derived type sets; null when it sets none.
        /// </summary>
        [PropertyHidden]
        public virtual string DefaultComponentName
        {
            get { return defaultComponentName; }
        }

        /// <summary>
        /// The short name of the component kind that generated names end with, e.g. "TextBox"
        /// for SilverTextBox: the derived type's default name, else the type name without "Silver".
        /// </summary>
        [PropertyHidden]
        public virtual string QuickComponentName
        {
            get { return DefaultComponentName ?? this.GetType().Name.Replace("Silver", ""); }
        }

        /// <summary>
        /// True while the component still carries a default name (the derived type's, or the type
        /// name without "Silver") rather than one given to it.
        /// </summary>
        public bool IsComponentNameGenerated()
        {
            return name == null || name == DefaultComponentName || name == this.GetType().Name.Replace("Silver", "");
        }

        /// <summary>
        /// Set when the designer created the component from a data definition.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        public bool IsCreatedFromData { get; set; }

        /// <summary>
        /// The form data this component holds; a component that holds no data has none.
        /// </summary>
        [PropertyHidden]
        public virtual DataPair[] ControlValues
        {
            get { return new DataPair[0]; }
        }

        /// <summary>
        /// Takes this component's value from form data. A component that holds no data takes
        /// nothing.
        /// </summary>
        public virtual void SetControlValue(FormDataDictionary dataDictionary)
        {
        }

        /// <summary>
        /// Clears the values of the given data names. A component that holds no data has none to
        /// clear.
        /// </summary>
        public virtual void ResetControlValues(string[] dataName)
        {
        }

        /// <summary>
        /// Whether or not to set the minimum size of the component.
        /// </summary>
        [PropertyClassification(0, "Set Min Size", "Size and Tabs", "Minimum")]
        [WritableValue]
        public virtual bool SetMinSize
        {
            get => setMinSize;
            set
            {
                // The flag is stored before the bounds change, so handlers for the bound events
                // already see the new flag.
                setMinSize = value;
                if (value)
                {
                    // Enabling seeds only bounds that are still NaN, so limits set earlier survive
                    // toggling the flag on again. If RequestedHeight is itself NaN, the seeded
                    // bound stays NaN.
                    if (double.IsNaN(RequestedMinHeight))
                        RequestedMinHeight = RequestedHeight;
                    if (double.IsNaN(RequestedMinWidth))
                        RequestedMinWidth = RequestedWidth;
                }
                else
                {
                    // Disabling resets both bounds to NaN, which is the "no limit" value they
                    // start with.
                    RequestedMinHeight = Double.NaN;
                    RequestedMinWidth = Double.NaN;
                }
                OnPropertyChanged("SetMinSize");
            }
        }

        /// <summary>
        /// Whether or not to set the maximum size of the component.
        /// </summary>
        [PropertyClassification(0, "Set Max Size", "Size and Tabs", "Maximum")]
        [WritableValue]
        public virtual bool SetMaxSize
        {
            get => setMaxSize;
            set
            {
                // Mirrors SetMinSize for the upper bounds: seed NaN bounds from the requested size
                // when enabled, and reset them to NaN when disabled.
                setMaxSize = value;
                if (value)
                {
                    if (double.IsNaN(RequestedMaxHeight))
                        RequestedMaxHeight = RequestedHeight;
                    if (double.IsNaN(RequestedMaxWidth))
                        RequestedMaxWidth = RequestedWidth;
                }
                else
                {
                    RequestedMaxHeight = Double.NaN;
                    RequestedMaxWidth = Double.NaN;
                }
                OnPropertyChanged("SetMaxSize");
            }
        }

        private double requestedMinHeight = Double.NaN;
        /// <summary>
        /// The minimum height that this component can be shrunk to.
        /// </summary>
        [PropertyHiddenByValue("SetMinSize", true)]
        [PropertyClassification(20, "Minimum Height", "Size and Tabs", "Minimum")]
        [WritableValue]
        public virtual double RequestedMinHeight
        {
            get => requestedMinHeight;
            set
            {
                // NaN never compares equal, so setting NaN over NaN still raises the change event.
                if (requestedMinHeight == value) return;
                requestedMinHeight = value;
                OnPropertyChanged("RequestedMinHeight");
            }
        }

        private double requestedMinWidth = Double.NaN;
        /// <summary>
        /// The minimum width that this component can be shrunk to.
        /// </summary>
        [PropertyHiddenByValue("SetMinSize", true)]
        [PropertyClassification(10, "Minimum Width", "Size and Tabs", "Minimum")]
        [WritableValue]
        public virtual double RequestedMinWidth
        {
            get => requestedMinWidth;
            set
            {
                if (requestedMinWidth == value)
                    return;
                requestedMinWidth = value;
                OnPropertyChanged("RequestedMinWidth");
            }
        }

        private double requestedMaxHeight = Double.NaN;
        /// <summary>
        /// The maximum height this component can be stretched to.
        /// </summary>
        [PropertyHiddenByValue("SetMaxSize", true)]
        [PropertyClassification(20, "Maximum Height", "Size and Tabs", "Maximum")]
        [WritableValue]
        public virtual double RequestedMaxHeight
        {
            get => requestedMaxHeight;
            set
            {
                if (requestedMaxHeight == value)
                    return;
                requestedMaxHeight = value;
                OnPropertyChanged("RequestedMaxHeight");
            }
        }

        private double requestedMaxWidth = Double.NaN;
        /// <summary>
        /// The maximum width that this component can be stretched to.
        /// </summary>
        [PropertyHiddenByValue("SetMaxSize", true)]
        [PropertyClassification(10, "Maximum Width", "Size and Tabs", "Maximum")]
        [WritableValue]
        public virtual double RequestedMaxWidth
        {
            get => requestedMaxWidth;
            set
            {
                if (requestedMaxWidth == value)
                    return;
                requestedMaxWidth = value;
                OnPropertyChanged("RequestedMaxWidth");
            }
        }

        private double requestedHeight = Double.NaN;
        /// <summary>
        /// The height to request for this component (may be overridden by layouts).
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Height", "Size and Tabs")]
        public virtual double RequestedHeight
        {
            get => requestedHeight;
            set
            {
                // The value is clamped to at least 10 before comparing. For example, 4 becomes 10.
                // NaN passed in stays NaN, because Math.Max returns NaN when either argument is
                // NaN.
                value = Math.Max(10, value);
                if (requestedHeight == value)
                    return;
                requestedHeight = value;
                OnPropertyChanged("RequestedHeight");
                // The min and max events are raised too, even though their values are unchanged,
                // so views derived from the height refresh as well.
                OnPropertyChanged("RequestedMinHeight");
                OnPropertyChanged("RequestedMaxHeight");
            }
        }

        private double requestedWidth = Double.NaN;
        /// <summary>
        /// The width to request for this component (may be overridden by layouts).
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Width", "Size and Tabs")]
        public virtual double RequestedWidth
        {
            get => requestedWidth;
        
            set
            {
                // Same clamping as height: the minimum is 10 and NaN passes through.
                value = Math.Max(10, value);
                if (requestedWidth == value)
                    return;
                requestedWidth = value;
                OnPropertyChanged("RequestedWidth");
                OnPropertyChanged("RequestedMinWidth");
                OnPropertyChanged("RequestedMaxWidth");
            }
        }

        private string helpMessageKey;
        [WritableValue]
        [PropertyClassification(0, "Help Message Key", "Help")]
        [PropertyHiddenByValue("PickHelpMessageKey", true, true)]
        [ClientOption]
        public string HelpMessageKey
        {
            get => helpMessageKey;
            set
            {
                helpMessageKey = value;
                OnPropertyChanged("HelpMessageKey");
            }
        }

        private bool pickHelpMessageKey = false;
        /// <summary>
        /// Whether or not the help message key is picked from a list.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Pick Help Message Key", "Help")]
        public bool PickHelpMessageKey
        {
            get => pickHelpMessageKey; 
            set
            {
                pickHelpMessageKey = value;
                OnPropertyChanged("PickHelpMessageKey");
                // AllHelpMessageKeys is notified so that the picker's option list refreshes when
                // picking is toggled.
                OnPropertyChanged("AllHelpMessageKeys");
            }
        }

        private string selectedHelpMessageKey;
        private string[] allHelpMessageKeys;
        [WritableValue]
        [PropertyClassification(2, "Help Message Key", "Help")]
        [SelectStringEditorAttribute("AllHelpMessageKeys", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("PickHelpMessageKey", true)]
        public string SelectedHelpMessageKey
        {
            get => selectedHelpMessageKey;
            set
            {
                selectedHelpMessageKey = value;
                // The selection is copied into helpMessageKey only while picking is on, and no
                // HelpMessageKey change event is raised for the copy.
                if(PickHelpMessageKey)
                    helpMessageKey = value;
                OnPropertyChanged("SelectedHelpMessageKey");
            }
        }

        /// <summary>
        /// The help message keys offered by the picker. Filled on first read and kept for the
        /// life of the instance; a null result is fetched again on the next read.
        /// </summary>
        public string[] AllHelpMessageKeys
        {
            get
            {
                if (this.allHelpMessageKeys == null)
                    this.allHelpMessageKeys = TorveNor.ServiceLayer.Services.Translation.TranslationService.Instance.GetAllHelpMessages(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent());
                return this.allHelpMessageKeys;
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public bool IsComponentVisible { get; set; } = true;

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public bool IsEnabled { get; set; } = true;

        // Determines the name of the MVC view to use.
        private string mvcViewName = string.Empty;
        public string MVCViewName
        {
            get
            {
                // A null or whitespace name falls back to the type name plus "View". For example,
                // SilverTextBox gives "SilverTextBoxView".
                if(string.IsNullOrWhiteSpace(mvcViewName))
                    return $"{GetType().Name}View";
                return mvcViewName;
            }
            set
            {
                if (mvcViewName == value)
                    return;

                mvcViewName = value;
                OnPropertyChanged("MVCViewName");
            }
        }

        private SilverFormComponentInitialSource initiallyVisibleSource = SilverFormComponentInitialSource.Constant;
        /// <summary>
        /// Where to obtain the component's initial visibility
        /// </summary>
        [WritableValue]
        [PropertyClassification(-25, "Initially Visible Source", "Behavior")]
        [PropertyHiddenByValue("CanBeInitiallyVisible", true, false)]
        [PropertyHiddenByValue("IsPage", true, true)]
        public SilverFormComponentInitialSource InitiallyVisibleSource
        {
            get => initiallyVisibleSource;
            set
            {
                ChangeProperty(ref initiallyVisibleSource, value, nameof(InitiallyVisibleSource));
            }
        }

        private bool initiallyVisible = true;
        /// <summary>
        /// Whether or not the component controller by this control
        /// is initially visible.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-20, "Initially Visible", "Behavior")]
        [PropertyHiddenByValue("CanBeInitiallyVisible", true, false)]
        [PropertyHiddenByValue("InitiallyVisibleSource", SilverFormComponentInitialSource.Constant, false)]
        public bool InitiallyVisible
        {
            get => initiallyVisible;
            set
            {
                ChangeProperty(ref initiallyVisible, value, nameof(InitiallyVisible));
            }
        }

        private string initiallyVisibleData = string.Empty;
        /// <summary>
        /// Where the component's initial visibility comes from.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-20, "Initially Visible Data", "Behavior")]
        [PropertyHiddenByValue("CanBeInitiallyVisible", true, false)]
        [PropertyHiddenByValue("InitiallyVisibleSource", SilverFormComponentInitialSource.FromData, false)]
        [PropertyHiddenByValue("IsPage", true, true)]
        public string InitiallyVisibleData
        {
            get => initiallyVisibleData;
            set
            {
                ChangeProperty(ref initiallyVisibleData, value, nameof(InitiallyVisibleData));
            }
        }

        [PropertyHidden]
        public virtual bool CanBeInitiallyVisible { get { return true; } }

        private SilverFormComponentInitialSource initiallyEnabledSource = SilverFormComponentInitialSource.Constant;
        /// <summary>
        /// Where to obtain the component's initial enabled state
        /// </summary>
        [WritableValue]
        [PropertyClassification(-15, "Initially Enabled Source", "Behavior")]
        [PropertyHiddenByValue(nameof(CanBeInitiallyEnabled), true)]
        [PropertyHiddenByValue("IsPage", true, true)]
        public SilverFormComponentInitialSource InitiallyEnabledSource
        {
            get => initiallyEnabledSource;
            set
            {
                ChangeProperty(ref initiallyEnabledSource, value, "InitiallyEnabledSource");
            }
        }

        private bool initiallyEnabled = true;
        /// <summary>
        /// Whether or not the component controller by this control
        /// is initially enabled.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-10, "Initially Enabled", "Behavior")]
        [PropertyHiddenByValue(nameof(CanBeInitiallyEnabled), true)]
        [PropertyHiddenByValue(nameof(InitiallyEnabledSource), SilverFormComponentInitialSource.Constant)]
        public bool InitiallyEnabled
        {
            get => initiallyEnabled;
            set
            {
                ChangeProperty(ref initiallyEnabled, value, nameof(InitiallyEnabled));
            }
        }

        private string initiallyEnabledData = string.Empty;
        /// <summary>
        /// Where the component's initial enabled state comes from.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-10, "Initially Enabled Data", "Behavior")]
        [PropertyHiddenByValue(nameof(CanBeInitiallyEnabled), true)]
        [PropertyHiddenByValue(nameof(InitiallyEnabledSource), SilverFormComponentInitialSource.FromData)]
        [PropertyHiddenByValue("IsPage", true, true)]
        public string InitiallyEnabledData
        {
            get => initiallyEnabledData;
            set
            {
                ChangeProperty(ref initiallyEnabledData, value, nameof(InitiallyEnabledData));
            }
        }
        [PropertyHidden]
        public virtual bool CanBeInitiallyEnabled { get { return true; } }

        /// <summary>
        /// Shows or hides and enables or disables the component as it starts on the form: from the
        /// constant set in the designer, or from the form data named for it. Form data that does
        /// not hold the named value leaves the state as it is.
        /// </summary>
        public virtual void SetInitiallyVisibleEnable(FormDataDictionary data)
        {
            if (this.CanBeInitiallyVisible)
            {
                if (this.InitiallyVisibleSource == SilverFormComponentInitialSource.Constant)
                    this.IsComponentVisible = this.InitiallyVisible;
                else if (!string.IsNullOrEmpty(this.InitiallyVisibleData) && data != null && data.ContainsKey(this.InitiallyVisibleData) && data[this.InitiallyVisibleData] != null)
                    this.IsComponentVisible = Convert.ToBoolean(data[this.InitiallyVisibleData]);
            }
            if (this.CanBeInitiallyEnabled)
            {
                if (this.InitiallyEnabledSource == SilverFormComponentInitialSource.Constant)
                    this.IsEnabled = this.InitiallyEnabled;
                else if (!string.IsNullOrEmpty(this.InitiallyEnabledData) && data != null && data.ContainsKey(this.InitiallyEnabledData) && data[this.InitiallyEnabledData] != null)
                    this.IsEnabled = Convert.ToBoolean(data[this.InitiallyEnabledData]);
            }
        }

        [PropertyHidden]
        [ClientOption, WritableValue]
        public bool IsViewOnlyMode { get; set; }
        [PropertyHidden]
        [ClientOption]
        public bool IsInDesignMode { get; set; }

        private KeyTriggerDefinition[] keyTriggers;
        /// <summary>
        /// When the user tabs into the form and the component has focus, 
        /// these keys will trigger the outcome paths.  This is mostly for a 'save' or 'send' button.
        /// </summary>
        [WritableValue]
        [PropertyClassification(9, "Key Triggers", "Triggers")]
        [PropertyHiddenByValue("IsPage", false)]
        [PropertyHiddenByValue("ShowKeyTriggers", true)]
        public virtual KeyTriggerDefinition[] KeyTriggers
        {
            get => this.keyTriggers;
            set
            {
                keyTriggers = value;
                OnPropertyChanged("KeyTriggers");
            }
        }
        [PropertyHidden]
        public virtual bool ShowKeyTriggers { get { return true; } }

        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        protected SilverFormComponentBase()
        {
            // Subscribes the protected handler to this instance's own event, so derived classes
            // can react to every property change by overriding it.
            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        /// <param name="requestedWidth"></param>
        /// <param name="requestedHeight"></param>
        public SilverFormComponentBase(double requestedWidth, double requestedHeight)
            : this()
        {
            // The setters apply the minimum of 10, so constructor sizes below 10 become 10.
            this.RequestedWidth = requestedWidth;
            this.RequestedHeight = requestedHeight;
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
        }

        [JsonIgnore, System.Web.Script.Serialization.ScriptIgnore(ApplyToOverrides = true)]
        public virtual IFormContainer Container { get; set; }

        /// <summary>
        /// True when the component sits in a vertical stack, which sizes its width itself.
        /// </summary>
        [PropertyHidden]
        public bool IsVerticalStack
        {
            get => Container is SilverVerticalStack;
        }

        /// <summary>
        /// Makes the control's requested height follow the given height. NaN (no maximum) leaves
        /// the requested height as it is.
        /// </summary>
        /// <param name="height">The height to request.</param>
        protected void SetControlRequestedHeight(double height)
        {
            if (double.IsNaN(height))
                return;
            RequestedHeight = height;
        }

        private IFormSurface surface;

        [PropertyHidden, JsonIgnore, System.Web.Script.Serialization.ScriptIgnore(ApplyToOverrides = true)]
        public virtual IFormSurface Surface 
        {
            // A locally set surface wins; otherwise the surface is inherited from the container.
            // The result is null if neither is set.
            get => surface != null
                ? surface
                : Container != null 
                    ? Container.Surface 
                    : null;
            set
            {
                surface = value;
            }
        }

        /// <summary>
        /// The css classes the surface offers, to pick the component's classes from.
        /// </summary>
        [PropertyHidden]
        public string[] CssClassList => Surface?.CssClassList;

        /// <summary>
        /// True when the component sits on a page surface rather than on a form.
        /// </summary>
        [PropertyHidden, JsonIgnore]
        public bool IsPage => (Surface as TorveNor.ComponentData.FormSurface)?.IsPage ?? false;

        /// <summary>
        /// Carries a renamed outcome path of this component into the required and optional
        /// outputs of the form's data components, so they keep their setting for the path.
        /// </summary>
        protected void OnOutComePathChanged(string oldOutcomePathName, string newOutcomePathName)
        {
            if (string.IsNullOrEmpty(oldOutcomePathName) || oldOutcomePathName == newOutcomePathName || this.Surface == null)
                return;

            foreach (var producer in this.Surface.FilterChildren(c => c is NorbeTix.UI.Core.FormDesignerModel.ISilverFormDataProducer).OfType<NorbeTix.UI.Core.FormDesignerModel.ISilverFormDataProducer>().ToArray())
            {
                if (producer.RequiredOnOutputs != null && producer.RequiredOnOutputs.Contains(oldOutcomePathName))
                    producer.RequiredOnOutputs = producer.RequiredOnOutputs.Select(p => p == oldOutcomePathName ? newOutcomePathName : p).ToArray();
                if (producer.OptionalOnOutputs != null && producer.OptionalOnOutputs.Contains(oldOutcomePathName))
                    producer.OptionalOnOutputs = producer.OptionalOnOutputs.Select(p => p == oldOutcomePathName ? newOutcomePathName : p).ToArray();
            }
        }

        private double availableWidth = Double.NaN;
        private double availableHeight = Double.NaN;

        public virtual object ValueObject { get; set; } = null;

        protected LabelAttributes GetLabelAttributes(bool useFormFont, ref LabelAttributes instanceAttributes)
        {
            LabelAttributes attributes = null;
            if (!useFormFont)
            {
                // The caller's attributes are copied only when they are the same object as the
                // shared form font, so later edits to the copy don't change the form-wide font.
                // The copy is written back through the ref parameter.
                if (Surface != null && instanceAttributes == Surface.FormFont)
                {
                    //this object isn't unique enough, copy
                    instanceAttributes = new LabelAttributes(instanceAttributes);
                }
                attributes = instanceAttributes;
            }
            else if (Surface != null)
                attributes = Surface.FormFont;
            // Never returns null; an empty LabelAttributes is returned when nothing else applies.
            return attributes ?? new LabelAttributes();
        }


        #region IValidationSource Members

        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            if (this.SetMinSize)
            {
                // The 0.01 tolerance keeps rounding noise from counting as an error. A NaN
                // minimum while SetMinSize is on is always fatal.
                if (Double.IsNaN(this.RequestedMinWidth) || this.RequestedMinWidth - .01 > this.RequestedWidth)
                    validationIssues.Add(new ValidationIssue(this.RequestedMinWidth, "Minimum Width should be less than Width", null, BreakLevel.Fatal, "RequestedMinWidth"));
                if (Double.IsNaN(this.RequestedMinHeight) || this.RequestedMinHeight - .01 > this.RequestedHeight)
                    validationIssues.Add(new ValidationIssue(this.RequestedMinHeight, "Minimum Height should be less than Height", null, BreakLevel.Fatal, "RequestedMinHeight"));
            }
            if (this.SetMaxSize)
            {
                if (Double.IsNaN(this.RequestedMaxWidth) || this.RequestedMaxWidth + .01 < this.RequestedWidth)
                    validationIssues.Add(new ValidationIssue(this.RequestedMaxWidth, "Maximum Width should be greater than Width", null, BreakLevel.Fatal, "RequestedMaxWidth"));
                if (Double.IsNaN(this.RequestedMaxHeight) || this.RequestedMaxHeight + .01 < this.RequestedHeight)
                    validationIssues.Add(new ValidationIssue(this.RequestedMaxHeight, "Maximum Height should be greater than Height", null, BreakLevel.Fatal, "RequestedMaxHeight"));
            }
            return validationIssues.ToArray();
        }

        #endregion

        private bool isBusy = false;

        [PropertyHidden]
        public virtual bool IsBusy
        {
            get
            {
                return this.isBusy;
            }
            set
            {
                if (this.isBusy == value) return;
                this.isBusy = value;
                OnPropertyChanged("IsBusy");
                OnPropertyChanged("IsReady");
            }
        }

        public bool IsReady
        {
            get
            {
                return !this.isBusy;
            }
        }

        /// <summary>
        /// Returns a string representation of the current component (for
        /// form debugging purposes)
        /// </summary>
        public virtual string GetInformation()
        {
            return String.Empty;
        }

        public override string ToString()
        {
            return String.Format("{0} <{1}>",
                String.IsNullOrEmpty(this.ComponentName) ? "n/a" : this.ComponentName,
                this.QuickComponentName);
        }

        public virtual void RefreshValidation()
        {
            // Fake update. Call this method only if you cannot be sure that your control
            // already do that.
            this.OnPropertyChanged("DUMMY");
        }

        /// <summary>
        /// Call this method when a component is dropped onto the Form/FlowExecutor designer
        /// to generate the inputs it wants. This method will then consume those inputs and
        /// change its configuration (for this designer session only) according to how the
        /// page will run.
        /// </summary>
        public void FakeConsumeData(IDictionary<string, object> data)
        {
            // Only a boolean false hides or disables the component; any other value shows or
            // enables it, and a missing key changes nothing.
            if (this.CanBeInitiallyVisible && this.InitiallyVisibleSource == SilverFormComponentInitialSource.FromData && !String.IsNullOrWhiteSpace(this.InitiallyVisibleData) && data.ContainsKey(this.InitiallyVisibleData))
            {
                object visibleValue = data[this.InitiallyVisibleData];
                this.IsComponentVisible = !(visibleValue is bool && (bool)visibleValue == false);
            }

            if (this.CanBeInitiallyEnabled && this.InitiallyEnabledSource == SilverFormComponentInitialSource.FromData && !String.IsNullOrWhiteSpace(this.InitiallyEnabledData) && data.ContainsKey(this.InitiallyEnabledData))
            {
                object enabledValue = data[this.InitiallyEnabledData];
                this.IsEnabled = !(enabledValue is bool && (bool)enabledValue == false);
            }
        }

        /// <summary>
        /// Returns all of the inputs this component would like to receive: the bool data that
        /// FakeConsumeData reads.
        /// </summary>
        public TorveNor.Design.Flow.Mapping.DataDescription[] FakeInputData
        {
            get
            {
                List<TorveNor.Design.Flow.Mapping.DataDescription> inputs = new List<TorveNor.Design.Flow.Mapping.DataDescription>();

                if (this.CanBeInitiallyVisible && this.InitiallyVisibleSource == SilverFormComponentInitialSource.FromData && !String.IsNullOrWhiteSpace(this.InitiallyVisibleData))
                {
                    inputs.Add(new TorveNor.Design.Flow.Mapping.DataDescription(new TorveNor.Design.Flow.Mapping.QuameVex(typeof(bool)), this.InitiallyVisibleData));
                }

                if (this.CanBeInitiallyEnabled && this.InitiallyEnabledSource == SilverFormComponentInitialSource.FromData && !String.IsNullOrWhiteSpace(this.InitiallyEnabledData))
                {
                    inputs.Add(new TorveNor.Design.Flow.Mapping.DataDescription(new TorveNor.Design.Flow.Mapping.QuameVex(typeof(bool)), this.InitiallyEnabledData));
                }

                return inputs.ToArray();
            }
        }

        public object ControlData { get; set; }

        public FormControlValidationModel ControlValidationModel { get; set; }
    }

}
