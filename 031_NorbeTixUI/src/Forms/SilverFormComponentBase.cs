/*
 * A base WPF ContentControl for form components that a designer edits, validates and serializes.
 * Its settings are name, tab order, requested sizes, a help key, and initial visibility and
 * enabled state. Each setter raises PropertyChanged, and the constructor subscribes the class's
 * own handler, so a change can re-apply the tab index, tell the owning form about a rename, or
 * invalidate layout. Container and Surface are assigned by the owner. From them the component
 * lazily derives a cached environment state, which decides whether Initialize configures it for
 * design or for preview/runtime. Read and Save persist only ComponentId. MeasureOverride combines
 * the requested sizes with the space last handed in through SetSize.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using NorbeTix.UI.Core.FormDesignerModel;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage;
using System.Windows.Input;
using TorveNor.Design.Properties;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Utilities;
using System.Collections.Generic;
using System.Windows.Media;
using TorveNor.Design.Flow.Mapping;
using TorveNor;
using TorveNor.SL;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Collections;
using TorveNor.Design.ConfigurationStorage.Serializers.Attributes;
using NorbeTix.UI.Forms.Components;


namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// These attributes attach the designer's editor and declare the property categories and their
    /// order; the category strings must match those used in each property's PropertyClassification,
    /// or the property will not land in the expected group.
    /// </summary>
    [ObjectEditor("Silverdark.Designers.Forms.Editors.ComponentEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ObjectEditorType.Edit)]
    [CategoryClassification(-2, "Common")]
    [CategoryClassification(1002, "Settings")]
    [CategoryClassification(1001, "Help")]
    [CategoryClassification(1003, "Size and Tabs")]
    [CategoryInDialog(new string[] { "Settings" })]
    [CategoryInDialog(new string[] { "Help" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Size and Tabs" }, Collapsed = true, InDialog = false)]
    [ValidationRules]
    [DataMemberAccessorIgnoreParent]
    public abstract class SilverFormComponentBase : ContentControl, IWritable, IValidationSource, IDisposable,
        ISilverFormComponentEx, ISilverFormComponent, INotifyPropertyChanged, IBeforeWrite
    {
        // Matches the "Common" category declared with order -2 on the class.
        public const string COMMON_CATEGORY = "Common";

        #region Backing fields

        // NaN means "not requested": MeasureOverride falls back to the available size, and
        // SetMinSize/SetMaxSize use NaN to mean an unset limit. availableWidth and availableHeight
        // are written only by SetSize, after margins are removed.
        private double requestedMinHeight = double.NaN;
        private double requestedMaxHeight = double.NaN;
        private double requestedHeight = double.NaN;
        private double requestedMinWidth = double.NaN;
        private double requestedMaxWidth = double.NaN;
        private double requestedWidth = double.NaN;
        private double availableWidth = double.NaN;
        private double availableHeight = double.NaN;
        #endregion


        // Holds the previous name only while the ComponentName setter raises its notification, so
        // the handler can pass both names to the form; outside that window it is null.
        private string oldName;
        private string name;
        private int tabOrder;

        // Switch whether the min/max requested sizes are in force; their setters seed or clear the
        // four limit fields.
        private bool setMinSize = false;
        private bool setMaxSize = false;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        
        // Copying the event to a local before the null check means a handler removed between the
        // check and the call cannot cause a null dereference.
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This is a helper method for setting properties. This method compares the new value
        /// with the old value, saves the new value, and invokes the PropertyChanged logic for
        /// the specified property, and any others.
        /// </summary>
        /// <typeparam name="T">The type of the property</typeparam>
        /// <param name="property">The reference to the backing field for the property</param>
        /// <param name="value">The new value for the property</param>
        /// <param name="propertiesToUpdate">The list of properties that should be updated, typically ["PropertyName"]</param>
        /// <returns>A boolean indicating whether or not the property value changed or not.</returns>
        protected bool ChangeProperty<T>(ref T property, T value, params string[] propertiesToUpdate)
        {
            // Compare the prior value with the new value using the static `Object.Equals` method which evaluates for primitive types, value types, and object types
            if (object.Equals(property, value)) return false;
            // Example: with initiallyVisible true, setting true returns false and raises nothing;
            // setting false stores it, raises "InitiallyVisible" and returns true. A null name
            // list is treated as empty.
            property = value;
            foreach (string propertyName in propertiesToUpdate ?? new string[0])
            {
                // Notify the framework that the property's contents have been refreshed.
                OnPropertyChanged(propertyName);
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Raises PropertyChanged for the given property on behalf of other code.
        /// </summary>
        public void InvokePropertyChanged(string propertyName)
        {
            // Goes through the same path as the setters, so raising "TabOrder" or a size name here
            // also triggers the matching side effect in the handler.
            OnPropertyChanged(propertyName);
        }

        #region IRequiresReadWrite Members

        // Missing or empty ids are replaced with a new Guid, so after Read every component has a
        // non-empty ComponentId.
        public virtual void Read(ReadStream stream)
        {
            if (stream.ContainsValue("ComponentId"))
                this.ComponentId = stream.GetValue<Guid>("ComponentId");

            if (this.ComponentId == Guid.Empty)
            {
                this.ComponentId = Guid.NewGuid();
            }
        }

        // Only the id is written here; the WritableValue properties are not handled in this
        // method.
        public virtual void Save(WriteStream stream)
        {
            stream.Add("ComponentId", this.ComponentId);
        }

        #endregion

        // Assigned in the constructor, in Read and in ResetComponentId; the setter is protected so
        // subclasses can also replace it.
        [PropertyHidden]
        public Guid ComponentId
        {
            get;
            protected set;
        }

        #region TabOrder

        /// <summary>
        /// Gets or sets the TabOrder for the control.
        /// </summary>
        /// <remarks>
        /// Interactive components will need to implement handlers for 
        /// the OnTabIndexChanged event.
        /// </remarks>
        [WritableValue]
        [PropertyClassification(0, "Tab Index", categories: "Size and Tabs")]
        public virtual int TabOrder
        {
            get
            {
                return tabOrder;
            }
            set
            {
                // Skipping equal values avoids a notification, which would otherwise re-run
                // OnTabIndexChanged through the handler.
                if (tabOrder == value)
                    return;

                tabOrder = value;
                OnPropertyChanged("TabOrder");
            }
        }

        #endregion

        #region ComponentName

        [WritableValue]
        [PropertyClassification(-10, "Name", categories: "Settings")]
        public virtual string ComponentName
        {
            get
            {
                return name;
            }
            set
            {
                // The order matters: oldName must be filled before the notification so the handler
                // can report the rename, and cleared afterwards.
                if (name == value)
                    return;
                oldName = name;
                name = value;
                OnPropertyChanged("ComponentName");
                oldName = null;
            }
        }

        #endregion

        #region Requested Size

        [PropertyClassification(0, "Set Min Size", categories: new String[]{"Size and Tabs", "Minimum"})]
        [WritableValue]
        public bool SetMinSize
        {
            get { return this.setMinSize; }
            set
            {
                // Turning it on seeds each NaN minimum from the current size; existing values are
                // kept. Example: Height 40, MinHeight NaN gives MinHeight 40. Turning it off
                // resets both to NaN, so the next enable seeds again from the current size. The
                // notification is raised even when the flag did not change.
                this.setMinSize = value;
                if (value)
                {
                    if (double.IsNaN(this.RequestedMinHeight))
                        this.RequestedMinHeight = this.RequestedHeight;
                    if (double.IsNaN(this.RequestedMinWidth))
                        this.RequestedMinWidth = this.RequestedWidth;
                }
                else
                {
                    this.RequestedMinHeight = double.NaN;
                    this.RequestedMinWidth = double.NaN;
                }
                this.OnPropertyChanged("SetMinSize");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Set Max Size", categories: new String[] { "Size and Tabs", "Maximum" })]
        public bool SetMaxSize
        {
            get { return this.setMaxSize; }
            set
            {
                // Same seeding rule as SetMinSize, applied to the maximum pair: NaN limits copy
                // the current width or height, and turning it off clears both to NaN.
                this.setMaxSize = value;
                if (value)
                {
                    if (double.IsNaN(this.RequestedMaxHeight))
                        this.RequestedMaxHeight = this.RequestedHeight;
                    if (double.IsNaN(this.RequestedMaxWidth))
                        this.RequestedMaxWidth = this.RequestedWidth;
                }
                else
                {
                    this.RequestedMaxHeight = double.NaN;
                    this.RequestedMaxWidth = double.NaN;
                }
                this.OnPropertyChanged("SetMaxSize");
            }
        }


        [WritableValue]
        [PropertyClassification(20, "Minimum Height", categories: new String[] { "Size and Tabs", "Minimum" })]
        [PropertyHiddenByValue("SetMinSize", true)]
        public virtual double RequestedMinHeight
        {
            get
            {
                return this.requestedMinHeight;
            }
            set
            {
                // Because NaN never equals NaN, assigning NaN over NaN still stores it and raises
                // a notification; other equal values are skipped.
                if (this.requestedMinHeight == value)
                    return;
                this.requestedMinHeight = value;
                OnPropertyChanged("RequestedMinHeight");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Minimum Width", categories: new String[] { "Size and Tabs", "Minimum" })]
        [PropertyHiddenByValue("SetMinSize", true)]
        public virtual double RequestedMinWidth
        {
            get
            {
                return this.requestedMinWidth;
            }
            set
            {
                // Same equality guard as the other limits; a real change also invalidates layout
                // through the handler.
                if (this.requestedMinWidth == value)
                    return;
                this.requestedMinWidth = value;
                OnPropertyChanged("RequestedMinWidth");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Maximum Height", categories: new String[] { "Size and Tabs", "Maximum" })]
        [PropertyHiddenByValue("SetMaxSize", true)]
        public virtual double RequestedMaxHeight
        {
            get
            {
                return this.requestedMaxHeight;
            }
            set
            {
                // Same guard; the validation compares this value against RequestedHeight with a
                // 0.01 tolerance.
                if (this.requestedMaxHeight == value)
                    return;
                this.requestedMaxHeight = value;
                OnPropertyChanged("RequestedMaxHeight");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Maximum Width", categories: new String[] { "Size and Tabs", "Maximum" })]
        [PropertyHiddenByValue("SetMaxSize", true)]
        public virtual double RequestedMaxWidth
        {
            get
            {
                return this.requestedMaxWidth;
            }
            set
            {
                // Same guard; the validation compares this value against RequestedWidth with a
                // 0.01 tolerance.
                if (this.requestedMaxWidth == value)
                    return;
                this.requestedMaxWidth = value;
                OnPropertyChanged("RequestedMaxWidth");
            }
        }



        [WritableValue]
        [PropertyClassification(20, "Height", categories: "Size and Tabs")]
        public virtual double RequestedHeight
        {
            get
            {
                return this.requestedHeight;
            }
            set
            {
                // Values below 10 are raised to 10, e.g. 4 becomes 10; Math.Max returns NaN when
                // given NaN, so NaN still passes through. The min and max names are also raised so
                // their editors and validation re-read against the new height; each of the three
                // notifications invalidates layout.
                value = Math.Max(10, value);

                if (this.requestedHeight == value)
                    return;
                this.requestedHeight = value;
                OnPropertyChanged("RequestedHeight");
                OnPropertyChanged("RequestedMinHeight");
                OnPropertyChanged("RequestedMaxHeight");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Width", "Size and Tabs")]
        public virtual double RequestedWidth
        {
            get
            {
                return this.requestedWidth;
            }
            set
            {
                // Same clamp as RequestedHeight: 4 becomes 10, NaN stays NaN, and the min/max
                // width notifications follow.
                value = Math.Max(10, value);
                if (this.requestedWidth == value)
                    return;
                this.requestedWidth = value;
                OnPropertyChanged("RequestedWidth");
                OnPropertyChanged("RequestedMinWidth");
                OnPropertyChanged("RequestedMaxWidth");
            }
        }
        #endregion

        #region Help Messages

        private string helpMessageKey;

        // Hidden in the editor while PickHelpMessageKey is on, when the key is chosen from the
        // dropdown instead of typed.
        [WritableValue]
        [PropertyClassification(0, "Help Message Key", "Help")]
        [PropertyHiddenByValue("PickHelpMessageKey", true, true)]
        public string HelpMessageKey
        {
            get
            {
                return this.helpMessageKey;
            }
            set
            {
                // No equality guard: every assignment raises a notification, even with the same
                // value.
                this.helpMessageKey = value;
                OnPropertyChanged("HelpMessageKey");
            }
        }

        private bool pickHelpMessageKey;

        [WritableValue]
        [PropertyClassification(1, "Pick Help Message Key", "Help")]
        public bool PickHelpMessageKey
        {
            get
            {
                return this.pickHelpMessageKey;
            }
            set
            {
                // Also raises AllHelpMessageKeys so the dropdown that lists the keys re-reads its
                // source.
                this.pickHelpMessageKey = value;
                OnPropertyChanged("PickHelpMessageKey");
                OnPropertyChanged("AllHelpMessageKeys");
            }
        }

        private string selectedHelpMessageKey;

        [WritableValue]
        [PropertyClassification(2, "Help Message Key", "Help")]
        [SelectStringEditor("AllHelpMessageKeys", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("PickHelpMessageKey", true)]
        public string SelectedHelpMessageKey
        {
            get
            {
                return this.selectedHelpMessageKey;
            }
            set
            {
                // The selection is copied into helpMessageKey only in pick mode, and directly into
                // the field, so no HelpMessageKey notification is raised. Switching pick mode on
                // later does not copy an earlier selection.
                this.selectedHelpMessageKey = value;
                if (this.PickHelpMessageKey)
                    this.helpMessageKey = value;
                OnPropertyChanged("SelectedHelpMessageKey");
            }
        }

        #endregion

        #region Initially Visible and Enabled


        // With Always the editor shows the InitiallyVisible flag; with FromData it shows the data
        // name instead. Initialize reads only the flag, while the data name is used by
        // FakeConsumeData and FakeInputData.
        private SilverFormComponentInitialSource initiallyVisibleSource = SilverFormComponentInitialSource.Always;

        [WritableValue]
        [PropertyClassification(-25, "Initially Visible Source", categories: new string[] { "Behavior" })]
        [PropertyHiddenByValue("CanBeInitiallyVisible", true)]
        public SilverFormComponentInitialSource InitiallyVisibleSource
        {
            get { return initiallyVisibleSource; }
            set { this.ChangeProperty(ref initiallyVisibleSource, value, "InitiallyVisibleSource"); }
        }

        // Defaults to true, so Initialize leaves the component visible unless this is cleared.
        private bool initiallyVisible = true;

        [WritableValue]
        [PropertyClassification(-20, "Initially Visible", categories: new string[] { "Behavior" })]
        [PropertyHiddenByValue("InitiallyVisibleSource", SilverFormComponentInitialSource.Always)]
        [PropertyHiddenByValue("CanBeInitiallyVisible", true)]
        public bool InitiallyVisible
        {
            get { return initiallyVisible; }
            set { this.ChangeProperty(ref initiallyVisible, value, "InitiallyVisible"); }
        }

        // Names an entry in the data dictionary whose boolean value decides visibility in
        // FakeConsumeData.
        private string initiallyVisibleData = String.Empty;

        [WritableValue]
        [PropertyClassification(-20, "Initially Visible Data", categories: new string[] { "Behavior" })]
        [PropertyHiddenByValue("InitiallyVisibleSource", SilverFormComponentInitialSource.FromData)]
        [PropertyHiddenByValue("CanBeInitiallyVisible", true)]
        public string InitiallyVisibleData
        {
            get { return initiallyVisibleData; }
            set { this.ChangeProperty(ref initiallyVisibleData, value, "InitiallyVisibleData"); }
        }

        // Subclasses override this to return false, which hides the visibility settings in the
        // editor and stops Initialize and the fake-data methods from applying them.
        [PropertyHidden]
        public virtual bool CanBeInitiallyVisible
        {
            get { return true; }
        }





        // Mirrors the visibility source: Always exposes the InitiallyEnabled flag, FromData
        // exposes the data name.
        private SilverFormComponentInitialSource initiallyEnabledSource = SilverFormComponentInitialSource.Always;

        [WritableValue]
        [PropertyClassification(-15, "Initially Enabled Source", categories: new string[] { "Behavior" })]
        [PropertyHiddenByValue("CanBeInitiallyEnabled", true)]
        public SilverFormComponentInitialSource InitiallyEnabledSource
        {
            get { return initiallyEnabledSource; }
            set { this.ChangeProperty(ref initiallyEnabledSource, value, "InitiallyEnabledSource"); }
        }

        // Defaults to true, so Initialize leaves the component enabled unless this is cleared.
        private bool initiallyEnabled = true;

        [WritableValue]
        [PropertyClassification(-10, "Initially Enabled", categories: new string[] { "Behavior" })]
        [PropertyHiddenByValue("InitiallyEnabledSource", SilverFormComponentInitialSource.Always)]
        [PropertyHiddenByValue("CanBeInitiallyEnabled", true)]
        public bool InitiallyEnabled
        {
            get { return initiallyEnabled; }
            set { this.ChangeProperty(ref initiallyEnabled, value, "InitiallyEnabled"); }
        }

        // Names the data entry whose boolean value decides the enabled state in FakeConsumeData.
        private string initiallyEnabledData = String.Empty;

        [WritableValue]
        [PropertyClassification(-10, "Initially Enabled Data", categories: new string[] { "Behavior" })]
        [PropertyHiddenByValue("InitiallyEnabledSource", SilverFormComponentInitialSource.FromData)]
        [PropertyHiddenByValue("CanBeInitiallyEnabled", true)]
        public string InitiallyEnabledData
        {
            get { return initiallyEnabledData; }
            set { this.ChangeProperty(ref initiallyEnabledData, value, "InitiallyEnabledData"); }
        }

        // Return false in a subclass to hide the enabled settings and skip applying them.
        [PropertyHidden]
        public virtual bool CanBeInitiallyEnabled
        {
            get { return true; }
        }

        #endregion

        #region Hooks for Handling Events/Serializing State/Etc.

        // Subscribing the class's own handler is what turns plain setter changes into side
        // effects. With no container or surface the environment state starts as Unknown, which
        // counts as design mode until a parent is assigned.
        protected SilverFormComponentBase()
        {
            this.ComponentId = System.Guid.NewGuid();
            this.container = null;
            this.surface = null;
            this.environmentState = SilverEnvironmentState.Unknown;
            PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            this.MouseEnter += new MouseEventHandler(SilverFormComponentBase_MouseEnter);
        }

        // this() runs first so the handler is attached before the sizes are set; both setters
        // clamp below 10 and invalidate layout.
        public SilverFormComponentBase(double requestedWidth, double requestedHeight)
            : this()
        {
            this.RequestedWidth = requestedWidth;
            this.RequestedHeight = requestedHeight;
        }

        // Set once a tooltip has been built; later changes to HelpMessageKey do not rebuild it.
        bool isToolTipSet = false;

        void SilverFormComponentBase_MouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip is built lazily on the first hover; Initialize also tries to build it
            // outside design mode.
            SetToolTip();
        }

        void SetToolTip()
        {
            // If the key is empty or the lookup returns nothing, the flag stays false, so the next
            // hover tries again.
            if (!this.isToolTipSet && !String.IsNullOrEmpty(this.HelpMessageKey))
            {
                String helpMessage = HelpSystemHelper.GetHelpMessage(this.HelpMessageKey);
                if (!String.IsNullOrEmpty(helpMessage))
                {
                    TextBlock toolTip = new TextBlock();
                    toolTip.TextWrapping = TextWrapping.Wrap;
                    // The help text is converted from its custom HTML to plain text and shown
                    // wrapped in a TextBlock.
                    toolTip.Text = StringUtils.ConvertCustomHtmlToAscii(helpMessage);
                    ToolTipService.SetToolTip(this, toolTip);
                    this.isToolTipSet = true;
                }
            }
        }

        // Central dispatcher for setter side effects: "TabOrder" re-applies the tab index,
        // "ComponentName" reports the rename to the form, and any of the six size names
        // invalidates layout. Other names, such as "DUMMY" or "IsBusy", do nothing here.
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TabOrder")
            {
                OnTabIndexChanged();
            }
            else if (e.PropertyName == "ComponentName")
            {
                // Notify the container that the name has changed if possible.
                ISilverForm form = Extenders.GetProvidedStuff<ISilverForm>(this);
                // If no form is provided, the rename is not reported anywhere.
                if (form != null)
                {
                    // oldName is still filled here only because the ComponentName setter clears it
                    // after raising the event.
                    form.OutcomeNameChanged(oldName, name);
                }
            }
            else if (e.PropertyName == "RequestedMinHeight" ||
                e.PropertyName == "RequestedMinWidth" ||
                e.PropertyName == "RequestedMaxHeight" ||
                e.PropertyName == "RequestedMaxWidth" ||
                e.PropertyName == "RequestedHeight" ||
                e.PropertyName == "RequestedWidth")
            {
                // Each size change invalidates this control and its visual parent, so the parent
                // re-measures with the new request.
                UpdateSiblingsLayout();
            }
        }

        #endregion

        #region ISilverFormComponent Members

        [PropertyHidden]
        /// <summary>
        /// Gets or sets the Container for this component.
        /// </summary>
        /// <remarks>
        /// This property is, by contract, set by the container
        /// that is adding this component as a child; do not set
        /// this value outside of a container.
        /// 
        /// The setter will clear the Surface property cache and
        /// reset the cached EnvironmentState value to Unknown.
        /// 
        /// Note: Silver component should NOT use Logical Tree. Also this should be set before component initialization.
        /// </remarks>
        public ISilverFormContainer Container
        {
            get
            {
                return this.container;
            }
            set
            {
                // Replacing the container drops any explicit surface and resets the cached state,
                // so the next EnvironmentState read re-derives it from the new parent.
                this.container = value;
                this.surface = null;
                this.environmentState = SilverEnvironmentState.Unknown;
            }
        }

        private ISilverFormContainer container;

        [PropertyHidden]
        /// <summary>
        /// Gets or sets the Surface for this component.
        /// </summary>
        /// <remarks>
        /// The getter will fall-back to the Surface of the 
        /// Container if one is set and the Surface value has
        /// not been set.
        /// 
        /// The setter will clear the cached environment state.
        /// </remarks>
        public ISilverFormSurface Surface
        {
            get
            {
                // An explicitly set surface wins; otherwise the container's surface is used; with
                // neither, the result is null.
                return this.surface != null || this.container == null ? this.surface : this.container.Surface;
            }
            set
            {
                this.surface = value;
                this.environmentState = SilverEnvironmentState.Unknown;
            }
        }

        private ISilverFormSurface surface;

        [PropertyHidden]
        public SilverEnvironmentState EnvironmentState
        {
            get
            {
                // The derived state is cached, but Unknown is not a real cache hit: it is
                // re-queried on every read until a parent supplies a known state.
                if (this.environmentState == SilverEnvironmentState.Unknown)
                {
                    this.environmentState = this.ParentEnvironmentState;
                }
                return this.environmentState;
            }
        }

        private SilverEnvironmentState environmentState;

        /// <summary>
        /// Initializes the SilverFormComponent, 
        /// sets tab index
        /// </summary>
        public virtual void Initialize()
        {
            // Builds the control template's visual tree before the mode-specific setup below.
            this.ApplyTemplate();

            // Only a non-empty key is passed to the help system's existence check.
            if (!String.IsNullOrEmpty(this.HelpMessageKey))
                HelpSystemHelper.EnsureHelpMessageKeyExists(this.HelpMessageKey);
            
            // Design mode means neither preview nor runtime, so a component with no container or
            // surface, whose state is Unknown, initializes as if in the designer.
            if (!this.IsInDesignMode)
            {
                // Outside the designer the wrapper itself is not a tab stop, and TabIndex is
                // copied from TabOrder.
                this.IsTabStop = false;
                OnTabIndexChanged();
                this.SetToolTip();

                // applies dynamic component visibility
                if (this.CanBeInitiallyVisible && !this.InitiallyVisible)
                    this.Visibility = System.Windows.Visibility.Collapsed;
                // applies dynamic component enabled state
                if (this.CanBeInitiallyEnabled && !this.InitiallyEnabled)
                    this.IsEnabled = false;
            }
            else
            {
                // In the designer the wrapper takes focus itself and keeps Tab navigation within
                // its own subtree.
                this.IsTabStop = true;
                this.TabNavigation = KeyboardNavigationMode.Local;
            }

            // Set last, so IsInitialized is true only after the base setup has run; subclass
            // overrides should call base.
            this.initialized = true;
        }

        bool initialized = false;

        protected bool IsInitialized { get { return initialized; } }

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
                // IsReady is derived from isBusy, so both names are raised on a real change.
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

        // Margins are subtracted and the result is floored at 0. Example: width 200 with margins 5
        // and 5 gives 190. The value is stored as the available size and as Width/Height, and
        // layout is invalidated only when one of the four actually changed.
        public void SetSize(double width, double height)
        {
            bool stale = false; 

            // Always apply size, because component have very individual technics of 
            // applying sizes. We cannot create 100% reliable mechanism (hence layer) 
            // for setting component width and heigh.
            width = Math.Max(0, width - this.Margin.Left - this.Margin.Right);
            height = Math.Max(0, height - this.Margin.Top - this.Margin.Bottom);
            if (this.availableWidth != width)
            {
                this.availableWidth = width;
                stale = true;
            }
            if (this.availableHeight != height)
            {
                this.availableHeight = height;
                stale = true;
            }
            if (base.Width != width)
            {
                base.Width = width;
                stale = true;
            }
            if (Height != height)
            {
                Height = height;
                stale = true;
            }

            if (stale)
                UpdateSiblingsLayout();
        }

        // Invalidates this element and its visual parent so both re-run measure and arrange.
        protected void UpdateSiblingsLayout()
        {
            InvalidateMeasure();
            InvalidateArrange();
            UIElement parent = VisualTreeHelper.GetParent(this) as UIElement;
            if (parent != null)
            {
                parent.InvalidateMeasure();
                parent.InvalidateArrange();
            }
        }

        // Requested sizes win, clipped to the offered space; otherwise the offered space is used.
        // Example: RequestedWidth 120 with 100 offered gives 100. With RequestedWidth NaN and
        // infinite space, Math.Max with NaN yields NaN, so the width falls back to the SetSize
        // width or 0 and then grows to fit the children.
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            double measuredWidth = RequestedWidth;
            double measuredHeight = RequestedHeight;

            // Measure self
            if (Double.IsNaN(measuredWidth) || Double.IsInfinity(measuredWidth))
                measuredWidth = availableSize.Width;
            if (Double.IsNaN(measuredHeight) || Double.IsInfinity(measuredHeight))
                measuredHeight = availableSize.Height;
            // Reached with infinite offered space; when RequestedWidth is NaN the result is NaN
            // too, so the next step takes over.
            if (Double.IsInfinity(measuredWidth))
                measuredWidth = Math.Max(RequestedWidth, RequestedMinWidth);
            // The last resort is the width from SetSize, or 0 if SetSize was never called.
            if (Double.IsNaN(measuredWidth))
                measuredWidth = Double.IsNaN(availableWidth) ? 0 : availableWidth;
            if (Double.IsInfinity(measuredHeight))
                measuredHeight = Math.Max(RequestedHeight, RequestedMinHeight);
            if (Double.IsNaN(measuredHeight))
                measuredHeight = Double.IsNaN(availableHeight) ? 0 : availableHeight;
            if (availableSize.Width < measuredWidth)
                measuredWidth = availableSize.Width;
            if (availableSize.Height < measuredHeight)
                measuredHeight = availableSize.Height;

            // A size that is still NaN, infinite or zero is taken from the largest child desired
            // size instead.
            bool expandWidth = (double.IsNaN(measuredWidth) || double.IsInfinity(measuredWidth) || measuredWidth == 0);
            bool expandHeight = (double.IsNaN(measuredHeight) || double.IsInfinity(measuredHeight) || measuredHeight == 0);

            // Children are measured against the full offered size, not against the size computed
            // above.
            for (int childNdx = 0;
                childNdx < VisualTreeHelper.GetChildrenCount(this);
                ++childNdx)
            {
                UIElement uie = VisualTreeHelper.GetChild(this, childNdx) as UIElement;
                if (uie == null) { // Not having UIElement .. doesn't interest us at all
                    continue;
                }

                // Every UIElement child is measured, even when neither dimension expands, so each
                // child has a current DesiredSize.
                uie.Measure(availableSize);
                if (expandWidth) measuredWidth = Math.Max(measuredWidth, uie.DesiredSize.Width);
                if (expandHeight) measuredHeight = Math.Max(measuredHeight, uie.DesiredSize.Height);
            }

            return new Size(measuredWidth, measuredHeight);
        }

        #region TabIndex and Tab Order

        /// <summary>
        /// Occurs when the TabIndex has changed.
        /// </summary>
        /// <remarks>
        /// This is intended to be the one single place to handle
        /// changes to the TabIndex, or to not handle them if desired.
        /// </remarks>
        protected virtual void OnTabIndexChanged()
        {
            // In the designer the TabIndex is left alone; TabOrder is only stored.
            if (this.IsInDesignMode)
                return;
            this.TabIndex = this.tabOrder;
        }

        #endregion

        #region Environment State Determination

        // The container's state is preferred; the surface field is checked only when there is no
        // container, and Unknown is returned when neither exists.
        private SilverEnvironmentState ParentEnvironmentState
        {
            get
            {
                if (this.container != null)
                    return this.container.EnvironmentState;
                if (this.surface != null && this.surface != null)
                    return this.surface.EnvironmentState;
                return SilverEnvironmentState.Unknown;
            }
        }

        protected bool IsInDesignMode
        {
            get
            {
                // Unknown counts as design mode, because it is neither preview nor runtime.
                return !this.IsInPreviewMode && !this.IsInRuntimeMode;
            }
        }

        protected bool IsInPreviewMode
        {
            get
            {
                return this.EnvironmentState == SilverEnvironmentState.Preview;
            }
        }

        protected bool IsInRuntimeMode
        {
            get
            {
                return this.EnvironmentState == SilverEnvironmentState.Runtime;
            }
        }
        #endregion

        #endregion

        #region Dispose & IDisposable Members

        // Produces the component name, or "n/a" when it is empty, followed by the GetDefaultName
        // result in angle brackets.
        public override string ToString()
        {
            String name = this.GetDefaultName();
            return String.Format("{0} <{1}>",
                String.IsNullOrEmpty(this.ComponentName) ? "n/a" : this.ComponentName,
                name);
        }

        // Standard dispose pattern: explicit disposal passes true and suppresses the finalizer so
        // cleanup does not run twice.
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // The finalizer passes false; which override runs still depends on the thread check in
        // Dispose(bool).
        ~SilverFormComponentBase()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            this.Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            // Cleanup is routed by thread, so UI-bound cleanup belongs in UIDispose and anything
            // else in BackgroundDispose.
            if (SilverDispatcher.IsOnUIThread)
            {
                this.UIDispose(disposing);
            }
            else
            {
                this.BackgroundDispose(disposing);
            }
        }

        // Empty by default; overrides run when disposal happens off the UI thread.
        protected virtual void BackgroundDispose(bool disposing)
        {}

        // Empty by default; overrides run when disposal happens on the UI thread.
        protected virtual void UIDispose(bool disposing)
        {}

        #endregion


        #region IValidationSource Members

        // Limits are checked only while their switch is on, and a NaN limit is always an error.
        // Comparisons allow 0.01 of slack: with Width 100, a MinWidth of 100.005 passes and 100.02
        // fails. A NaN width or height never fails its comparison.
        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            if (this.SetMinSize)
            {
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
            // Returns an empty array when nothing is wrong.
            return validationIssues.ToArray();
        }

        #endregion

        #region AllHelpMessageKeys
        // Filled from the help system on first read and kept for the component's lifetime; later
        // notifications re-read the same array.
        string[] allHelpMessageKeys;
        public string[] AllHelpMessageKeys
        {
            get
            {
                if (this.allHelpMessageKeys == null)
                    this.allHelpMessageKeys = HelpSystemHelper.GetAllHelpMessageKeys();
                return this.allHelpMessageKeys;
            }
        }

        // Gives the component a new identity; the next Save writes the new id.
        public void ResetComponentId()
        {
            this.ComponentId = Guid.NewGuid();
        }
        #endregion

        // No branch of the handler matches "DUMMY", so listeners that react to any change
        // re-evaluate without side effects here.
        public virtual void RefreshValidation()
        {
            // Fake update. Call this method only if you cannot be sure that your control
            // already do that.
            this.OnPropertyChanged("DUMMY");
        }

        // Hook run before writing; empty by default.
        public virtual void BeforeWrite()
        {
        }

        /// <summary>
        /// Create and return LabelAttributes based on the provided data
        /// </summary>
        /// <param name="useFormFont">true to use the parent surface (form) fonts, false to use the provided instanceAttributes</param>
        /// <param name="instanceAttributes">the instance LabelAttributes when we do not want the form font</param>
        /// <returns>the LabelAttributes our input tells us to, or a blank LabelAttributes object</returns>
        protected LabelAttributes GetLabelAttributes(bool useFormFont, LabelAttributes instanceAttributes)
        {
            // Never returns null: with the form font requested but no surface or no surface font,
            // a fresh LabelAttributes is returned.
            LabelAttributes tempAttributes = null;

            if (useFormFont == false)
                tempAttributes = instanceAttributes;
            else
            {
                ISilverFormSurface currentSurface;
                if ((currentSurface = this.Surface) != null)
                    tempAttributes = currentSurface.FormFont;
            }

            return (tempAttributes != null) ? tempAttributes : new LabelAttributes();
        }

        /// <summary>
        /// Call this method when a component is dropped onto the Form/FlowExecutor designer
        /// to generate the inputs it wants. This method will then consume those inputs and
        /// change its configuration (for this designer session only) according to how the
        /// page will run.
        /// </summary>
        public void FakeConsumeData(IDictionary<string, object> data)
        {
            // Applies only for FromData with a non-blank data name present in the dictionary; a
            // missing key leaves visibility unchanged.
            if (this.CanBeInitiallyVisible && this.InitiallyVisibleSource == SilverFormComponentInitialSource.FromData && !String.IsNullOrWhiteSpace(this.InitiallyVisibleData) && data.ContainsKey(this.InitiallyVisibleData))
            {
                object visibleValue = data[this.InitiallyVisibleData];
                // Only a boolean false hides the component; true, a non-boolean value or null
                // makes it visible.
                if (visibleValue is bool && (bool)visibleValue == false)
                    this.Visibility = Visibility.Collapsed; // hide when false
                else
                    this.Visibility = Visibility.Visible; // just in case
            }

            // Same conditions as visibility, using the enabled source and data name.
            if (this.CanBeInitiallyEnabled && this.InitiallyEnabledSource == SilverFormComponentInitialSource.FromData &&  !String.IsNullOrWhiteSpace(this.InitiallyEnabledData) && data.ContainsKey(this.InitiallyEnabledData))
            {
                object enabledValue = data[this.InitiallyEnabledData];
                // Only a boolean false disables; any other value enables.
                if (enabledValue is bool && (bool)enabledValue == false)
                    this.IsEnabled = false;
                else
                    this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns all of the inputs this component would like to receive.
        /// </summary>
        public DataDescription[] FakeInputData
        {
            // Lists one boolean input per FromData setting with a non-blank name, so the result
            // has zero, one or two entries; these are the names FakeConsumeData later looks up.
            get
            {
                List<DataDescription> inputs = new List<DataDescription>();

                if (this.CanBeInitiallyVisible && this.InitiallyVisibleSource == SilverFormComponentInitialSource.FromData && !String.IsNullOrWhiteSpace(this.InitiallyVisibleData))
                {
                    inputs.Add(new DataDescription(new QuameVex(typeof(bool)), this.InitiallyVisibleData));
                }

                if (this.CanBeInitiallyEnabled && this.InitiallyEnabledSource == SilverFormComponentInitialSource.FromData && !String.IsNullOrWhiteSpace(this.InitiallyEnabledData))
                {
                    inputs.Add(new DataDescription(new QuameVex(typeof(bool)), this.InitiallyEnabledData));
                }

                return inputs.ToArray();
            }
        }
    }

}
