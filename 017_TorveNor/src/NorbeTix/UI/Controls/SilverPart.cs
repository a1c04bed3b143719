/*
 * Holds the designer settings of a portal part: appearance options, title options, collapse state
 * and height. Most appearance options are nullable, and null is the editor's "Use portal settings"
 * choice. The attributes order and group the options in the property editor and tie some of them
 * to other values such as IsHTMLPortal, HideTitleBar and UseCustomTitle. Heights set in the
 * designer are kept apart as NaN until set; the getters fall back to the base or overall height,
 * and real values are passed on to the base class. Read gives a margin flag a different default
 * for stored configurations than for new instances.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace NorbeTix.UI.Controls
{
    public class SilverPart : SilverFormComponentBase
    {
        private string title;
        /// <summary>
        /// NaN means "not set by the designer". The matching getters then return a fallback height
        /// instead of this field.
        /// </summary>
        private double designerRequestedHeight = double.NaN;
        private double designerRequestedMinHeight = double.NaN;
        private double designerRequestedMaxHeight = double.NaN;
        private string folderDataName;
        private bool isCollapsed;
        /// <summary>
        /// Labels passed to SilverPartPropertyEditor in default, true, false order for the nullable
        /// options below.
        /// </summary>
        protected const string DEFAULT_STRING = "Use portal settings";
        protected const string TRUE_STRING = "Yes";
        protected const string FALSE_STRING = "No";

        /// <summary>
        /// Sets the spart property.
        /// </summary>
        /// <value>The type of the spart.</value>
        [WritableValue]
        [PropertyClassification(0, "Part Type", new string[] { "Settings" })]
        public SilverPartType SilverPartType
        {
            get { return silverPartType; }
            set
            {
                silverPartType = value;
                OnPropertyChanged("SilverPartType");
            }
        }

        /// <summary>
        /// Gets or sets the silver part type.
        /// </summary>
        /// <value>The type of the silver part.</value>
        private SilverPartType silverPartType;

        /// <summary>
        /// Null is the starting state of every nullable option, which the editor shows as
        /// DEFAULT_STRING.
        /// </summary>
        private bool? hasDarkTheme = null;

        /// <summary>
        /// Gets or sets the has dark theme.
        /// </summary>
        /// <value>The has dark theme.</value>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(1, "Use Dark Theme", new string[] { "Settings" })]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public bool? HasDarkTheme
        {
            get { return hasDarkTheme; }
            set
            {
                hasDarkTheme = value;
                OnPropertyChanged("HasDarkTheme");
            }
        }

        private bool? showShadow = null;

        /// <summary>
        /// Gets or sets the show shadow.
        /// </summary>
        /// <value>The show shadow.</value>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(2, "Shadow Is Visible", new string[] { "Settings" })]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public bool? ShowShadow
        {
            get { return showShadow; }
            set
            {
                showShadow = value;
                OnPropertyChanged("ShowShadow");
            }
        }

        private bool? hideActionMenu = null;

        /// <summary>
        /// Gets or sets the hide actions menu.
        /// </summary>
        /// <value>The hide actions menu.</value>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(3, "Hide Actions Menu", new string[] { "Settings" })]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public bool? HideActionMenu
        {
            get { return hideActionMenu; }
            set
            {
                hideActionMenu = value;
                OnPropertyChanged("HideActionMenu");
            }
        }

        private bool? actionsAsIcons = null;

        /// <summary>
        /// Gets or sets the actions as icons.
        /// </summary>
        /// <value>The actions as icons.</value>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(4, "Show Actions as Icons", new string[] { "Settings" })]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public bool? ActionsAsIcons
        {
            get { return actionsAsIcons; }
            set
            {
                actionsAsIcons = value;
                OnPropertyChanged("ActionsAsIcons");
            }
        }

        private bool? hideTitleBar = null;

        /// <summary>
        /// Gets or sets the hide titlebar.
        /// </summary>
        /// <value>The hide titlebar.</value>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(5, "Hide Titlebar", new string[] { "Settings" })]
        public virtual bool? HideTitleBar
        {
            get { return hideTitleBar; }
            set
            {
                hideTitleBar = value;
                OnPropertyChanged("HideTitleBar");
            }
        }

        /// <summary>
        /// This option and ActionsOnTitlebar are tied to HideTitleBar through
        /// PropertyHiddenByValue.
        /// </summary>
        private bool? hasSmallTitlebar = null;

        /// <summary>
        /// Gets or sets the has small titlebar.
        /// </summary>
        /// <value>The has small titlebar.</value>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(6, "Use Small Titlebar", new string[] { "Settings" })]
        [PropertyHiddenByValue("HideTitleBar", true, true)]
        public bool? HasSmallTitleBar
        {
            get { return hasSmallTitlebar; }
            set
            {
                hasSmallTitlebar = value;
                OnPropertyChanged("HasSmallTitleBar");
            }
        }

        private bool? actionsOnTitlebar = null;

        /// <summary>
        /// Gets or sets the actions on titlebar.
        /// </summary>
        /// <value>The actions on titlebar.</value>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(7, "Show Titlebar Controls", new string[] { "Settings" })]
        [PropertyHiddenByValue("HideTitleBar", true, true)]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public bool? ActionsOnTitlebar
        {
            get { return actionsOnTitlebar; }
            set
            {
                actionsOnTitlebar = value;
                OnPropertyChanged("ActionsOnTitlebar");
            }
        }

        private bool? isClosable = null;

        /// <summary>
        /// Gets or sets the silver part closable.
        /// </summary>
        /// <value>The silver part closable.</value>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(8, "Is Closable", new string[] { "Settings" })]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public bool? IsSilverPartClosable
        {
            get { return isClosable; }
            set
            {
                isClosable = value;
                OnPropertyChanged("IsSilverPartClosable");
            }
        }

        /// <summary>
        /// Protected rather than private, and its property is virtual, so derived parts can reach
        /// the stored value directly.
        /// </summary>
        protected bool? isCollapsable = null;

        [ClientOption]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(9, "Is Collapsable", new string[] { "Settings" })]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public virtual bool? IsSilverPartCollapsable
        {
            get { return isCollapsable; }
            set
            {
                isCollapsable = value;
                OnPropertyChanged("IsSilverPartCollapsable");
            }
        }

        private bool? isTransparent = null;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is transparent.
        /// </summary>
        /// <value><c>true</c> if this instance is transparent; otherwise, <c>false</c>.</value>
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        [PropertyClassification(12, "Use Transparent Background", new string[] { "Settings" })]
        public bool? IsTransparent
        {
            get { return isTransparent; }
            set
            {
                isTransparent = value;
                OnPropertyChanged("IsTransparent");
            }
        }

        /// <summary>
        /// Unlike the options above, this one is a plain bool that defaults to false.
        /// FolderDataName's visibility is tied to it.
        /// </summary>
        private bool useCustomTitle = false;

        [WritableValue]
        [PropertyClassification(0, "Use Custom Title", new string[] { "Settings" })]
        public bool UseCustomTitle
        {
            get { return useCustomTitle; }
            set
            {
                useCustomTitle = value;
                OnPropertyChanged("UseCustomTitle");
            }
        }

        [ClientOption]
        [WritableValue]
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Folder data name", new string[] { "Settings" })]
        [PropertyHiddenByValue("UseCustomTitle", false, true)]
        public string FolderDataName
        {
            get { return folderDataName; }
            set
            {
                folderDataName = value;
                OnPropertyChanged("FolderDataName");
            }
        }

        [ClientOption]
        [PropertyClassification(10, "Is collapsed", new string[] { "Settings" })]
        [WritableValue]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public bool IsCollapsed
        {
            get { return isCollapsed; }
            set
            {
                isCollapsed = value;
                OnPropertyChanged("IsCollapsed");
            }
        }

        [PropertyHidden]
        public bool IsHTMLPortal
        {
            get
            {
                // This is true for every display type other than Silverlight. It is also true when
                // there is no root user context, because the null-conditional yields null, which
                // differs from Silverlight.
                return UserContextHolder.GetRootUserContext()?.DisplayType != DisplayType.Silverlight;
            }
        }

        [PropertyHidden]
        [ClientOption]
        public override double RequestedHeight
        {
            get
            {
                // The height is redirected through DesignerRequestedHeight. Setting NaN here
                // stores NaN and leaves the base height alone, so the getter then returns the
                // earlier base value.
                return DesignerRequestedHeight;
            }
            set
            {
                DesignerRequestedHeight = value;
            }
        }

        [PropertyHidden]
        [ClientOption]
        public override double RequestedMaxHeight
        {
            get
            {
                // This only passes through to the base. The override exists to carry the
                // PropertyHidden and ClientOption attributes.
                return base.RequestedMaxHeight;
            }
            set
            {
                base.RequestedMaxHeight = value;
            }
        }

        [PropertyHidden]
        [ClientOption]
        public override double RequestedMinHeight
        {
            get
            {
                // Same pass-through as the maximum height.
                return base.RequestedMinHeight;
            }
            set
            {
                base.RequestedMinHeight = value;
            }
        }

        [PropertyClassification(20, "Height", new string[] { "Size and Tabs" })]
        [WritableValue]
        public double DesignerRequestedHeight
        {
            get
            {
                // If the designer never set a height, the base value is shown instead, for example
                // 300 from the base RequestedHeight.
                if (double.IsNaN(this.designerRequestedHeight)) return base.RequestedHeight;
                else return this.designerRequestedHeight;
            }
            set
            {
                this.designerRequestedHeight = value;
                // NaN means not set, so only a real value is passed on to the base height.
                if (!double.IsNaN(this.designerRequestedHeight))
                {
                    base.RequestedHeight = this.designerRequestedHeight;
                }
            }
        }

        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(20, "Maximum Height", new string[] { "Size and Tabs", "Maximum" })]
        [WritableValue]
        public double DesignerRequestedMaxHeight
        {
            get
            {
                // An unset maximum falls back to the part's height, not to the base maximum. With
                // a height of 300 and no maximum set, this reads 300.
                if (double.IsNaN(this.designerRequestedMaxHeight)) return this.DesignerRequestedHeight;
                else return this.designerRequestedMaxHeight;
            }
            set
            {
                this.designerRequestedMaxHeight = value;

                // NaN means not set, so only a real maximum is passed on.
                if (!double.IsNaN(this.designerRequestedMaxHeight))
                {
                    // This goes through the RequestedMaxHeight override, which hands the value to
                    // the base class.
                    this.RequestedMaxHeight = this.designerRequestedMaxHeight;
                }
            }
        }

        [PropertyHiddenByValue("SetMinSize", true, false)]
        [PropertyClassification(20, "Minimum Height", new string[] { "Size and Tabs", "Minimum" })]
        [WritableValue]
        public double DesignerRequestedMinHeight
        {
            get
            {
                // An unset minimum also reads as the part's height.
                if (double.IsNaN(this.designerRequestedMinHeight)) return this.DesignerRequestedHeight;
                else return this.designerRequestedMinHeight;
            }
            set
            {
                this.designerRequestedMinHeight = value;

                if (!double.IsNaN(this.designerRequestedMinHeight))
                {
                    this.RequestedMinHeight = this.designerRequestedMinHeight;
                }
            }
        }

        /// <summary>
        /// New instances start with true. Read turns it off for stored configurations that lack the
        /// value.
        /// </summary>
        private bool ignorePortalSettingsForMargin = true;

        [WritableValue]
        [PropertyHidden]
        public bool IgnorePortalSettingsForMargin
        {
            get { return ignorePortalSettingsForMargin; }
            set { ignorePortalSettingsForMargin = value; }
        }

        public override void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            // The base read runs first. Only when the stream has no IgnorePortalSettingsForMargin
            // entry is the flag forced to false.
            base.Read(stream);
            if (!stream.ContainsValue("IgnorePortalSettingsForMargin"))
                this.IgnorePortalSettingsForMargin = false;
        }
    }
}
