using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Adorners;
using System.Windows.Input;
using NorbeTix.UI.Core.FormDesignerModel;
using ImageTools;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Core;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// This is the base class for all SilverParts that are placed onto a detail page.
    /// Each part can have a custom header bar, a body, and an action menu that allows its properties to be customized
    /// </summary>
    [TemplatePart(Name = "PART_Root", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_TitleText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_ContentRow", Type = typeof(RowDefinition))]
    [TemplatePart(Name = "PART_SecondHeaderRow", Type = typeof(RowDefinition))]
    [TemplatePart(Name = "PART_HeaderRoot", Type = typeof(Grid))]
    public class SilverPart : SilverFormComponentBase, ISilverFormPositionAwareComponent
    {
        private const string DEFAULT_STRING = "Use portal settings";
        private const string TRUE_STRING = "Yes";
        private const string FALSE_STRING = "No";
        public const string SILVERPART_MENU_LAYER = "SilverPartMenuLayer";

        #region Constructor
        public SilverPart()
        {
            
            this.Loaded += OnSilverPartLoaded;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Outside a dock, tab or detail screen, the header button and size handlers are
            // detached.
            if ((this.EnvironmentState & (SilverEnvironmentState.Dock | SilverEnvironmentState.Tab | SilverEnvironmentState.DetailScreen)) == 0)
            {
                this.UnsubscribeToTemplatePartEvents();
            }
 

        }


        #endregion

        #region Properties Exposed as DependencyProperty ------------------------------------------
        #region PartTitle (Property Hidden by Designer)
        /// <summary>
        /// This is the name to be displayed for the part.  To allow for translation configuration, the portal settings
        /// that defines all SilverPart behavior, the Title is proxied by this property, but after checking
        /// for any resource translations and possibe data pair extraction.
        /// </summary>
        [PropertyHidden]
        public string PartTitle
        {
            get { return (string) GetValue(PartTitleProperty); }
            set { SetValue(PartTitleProperty, value); }
        }
        public static readonly DependencyProperty PartTitleProperty =
            DependencyProperty.Register("PartTitle", typeof(string), typeof(SilverPart), new PropertyMetadata("Part Title", OnPartTitleChanged));

        static void OnPartTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverPart part = d as SilverPart;
            part.UpdateTitleLayout();
        }
        #endregion
        #region FolderDataName (Property Named "FolderDataName" Dsiplayed in group "Settings")
        /// <summary>
        /// This property is used in conjunction with UseCustomTitle. (If UseCustomTitle is false the value is simply ignored).  If 
        /// true the value is a display name mapping to a data pair value that contains the title for this part within theFolder.
        /// If no corresponding data pair is matched, the title specified by the designer is used.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Folder Data Name", new string[] { "Settings" })]
        [PropertyHiddenByValue("UseCustomTitle", false, true)]
        public string FolderDataName
        {
            get { return (string)GetValue(FolderDataNameProperty); }
            set 
            { 
                SetValue(FolderDataNameProperty, value);
                OnPropertyChanged("FolderDataName");
            }
        }
        public static readonly DependencyProperty FolderDataNameProperty =
            DependencyProperty.Register("FolderDataName", typeof(string), typeof(SilverPart), new PropertyMetadata("", OnFolderDataNameChanged));

        static void OnFolderDataNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverPart part = d as SilverPart;
            part.UpdateTitleLayout();
        }
        #endregion
        #region Title (Property Named "Title" Dsiplayed in group "Settings")
        string title = "Part Title";

        /// <summary>
        /// This defines the Title for this part.  Translations are performed if the SL Client can find a corresponding
        /// translation, with no match the value defined by the designer is used.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Caption", new string[] { "Settings" })]
        public string Title
        {
            get { return title; }
            set 
            {
                // Setting the same title again does nothing, which avoids a repeated translation
                // lookup.
                if (title == value)
                    return;
                title = value;
                // The designer shows the raw title. At runtime the displayed PartTitle is the
                // translated text.
                this.PartTitle = IsInDesignMode ? title : LocalServices.LocalServicesHelper.TranslationService.GetTranslation(title);
                OnPropertyChanged("Title");
            }
        }
        #endregion
        #region IsHeaderVisible (Property Hidden by Designer)
        /// <summary>
        /// This propety defines if the header 'bar' for the part is visible, lookign not unlike a title bar at the top of a window.
        /// </summary>
        [PropertyHidden]
        public bool IsHeaderVisible
        {
            get { return (bool)GetValue(IsHeaderVisibleProperty); }
            // Hiding the header also forces the header actions off. Showing the header again
            // restores the last value requested through ShowActionsOnHeader, kept in
            // desiredShowActionsOnHeader.
            set 
            {
                if (!value)
                {
                    SetValue(ShowActionsOnHeaderProperty, false);
                }
                else
                {
                    SetValue(ShowActionsOnHeaderProperty, desiredShowActionsOnHeader);
                }
                OnPropertyChanged("ShowActionsOnHeader");
                // ShowActionsOnHeader is adjusted before IsHeaderVisible is stored, so the change
                // callback's layout pass already sees the final action placement.
                SetValue(IsHeaderVisibleProperty, value); 
                OnPropertyChanged("IsHeaderVisible");
            }
        }
        public static readonly DependencyProperty IsHeaderVisibleProperty =
            DependencyProperty.Register("IsHeaderVisible", typeof(bool), typeof(SilverPart), new PropertyMetadata(true, OnIsHeaderVisibleChanged));

        static void OnIsHeaderVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverPart part = d as SilverPart;
            part.PerformLayout();
        }
        #endregion

        #region ShowActionsOnHeader (Property Hidden by Designer)
        /// <summary>
        /// If true, the part actions are to be displayed on the header bar instead of as a 'floating' menu external to this part.
        /// </summary>
        [PropertyHidden]
        public bool ShowActionsOnHeader
        {
            get { return (bool)GetValue(ShowActionsOnHeaderProperty); }
            set
            {
                // The requested value is remembered even while the header is hidden, so
                // IsHeaderVisible can reapply it later.
                desiredShowActionsOnHeader = value;

                // While the header is hidden the stored value stays false, so actions can only sit
                // on a visible header.
                if (IsHeaderVisible)
                {
                    SetValue(ShowActionsOnHeaderProperty, value);
                }
                else
                {
                    SetValue(ShowActionsOnHeaderProperty, false);
                }
                OnPropertyChanged("ShowActionsOnHeader");
            }
        }
        public static readonly DependencyProperty ShowActionsOnHeaderProperty =
            DependencyProperty.Register("ShowActionsOnHeader", typeof(bool), typeof(SilverPart),
            new PropertyMetadata(false, OnActionItemsPositionChanged));

        static void OnActionItemsPositionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // THis callback is really is only used in a derivative, but covers
            // cases where the derivative only override ShowActionsOnHeader
            // Thus we ignore it here.
        }
        #endregion
        #region IsCollapsed (Property Named "Is Collapsed" Dsiplayed in group "Settings")
        private SilverPartType silverPartType = SilverPartType.Base;
        /// <summary>
        /// If the part is collpased, only its header bar is visible for all intents and purposes.
        /// </summary>
        [WritableValue]
        [PropertyClassification(10, "Is Collapsed", new string[] { "Settings" })]
        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set 
            { 
                SetValue(IsCollapsedProperty, value);
                OnPropertyChanged("IsCollapsed");
            }
        }
        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(SilverPart),
            new PropertyMetadata(false, OnIsCollapsedChanged));

        /// <summary>
        /// Without a header, the floating action menu is removed before layout and re-created
        /// afterwards only when expanded. Its margin and vertical alignment depend on the collapsed
        /// state at creation time.
        /// </summary>
        static void OnIsCollapsedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool newCollapsedVal = (bool)e.NewValue;

            SilverPart part = d as SilverPart;
            if (!part.IsHeaderVisible)
                part.HideLayerActionMenu();
            part.PerformLayout();

            if (!part.IsHeaderVisible && !newCollapsedVal)
                part.ShowLayerActionMenu();
                
            // The state name must match the name used in the control template's visual states.
            VisualStateManager.GoToState(part, newCollapsedVal ? "Collpased" : "Normal", true);
        }
        #endregion
        #region SmallTitle (Property Hidden by Designer)
        /// <summary>
        /// If true, the header bar is make smaller (fonts are slightly sized down, header bar smaller content margins)
        /// </summary>
        [PropertyHidden]
        public bool SmallTitle
        {
            get { return (bool)GetValue(SmallTitleProperty); }
            set 
            { 
                SetValue(SmallTitleProperty, value);
                OnPropertyChanged("SmallTitle");
            }
        }
        public static readonly DependencyProperty SmallTitleProperty =
            DependencyProperty.Register("SmallTitle", typeof(bool), typeof(SilverPart),
            new PropertyMetadata(false, OnSmallTitleChanged));

        static void OnSmallTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverPart part = d as SilverPart;
            part.PerformLayout();

        }
        #endregion
        #region ShowMenus (Property Hidden by Designer)
        /// <summary>
        /// If true the actions menu can be displayed. (As either a floating area for controls or directly in the header bar)
        /// </summary>
        [PropertyHidden]
        public bool ShowMenus
        {
            get { return (bool)GetValue(ShowMenusProperty); }
            set 
            { 
                SetValue(ShowMenusProperty, value);
                OnPropertyChanged("ShowMenus");
            }
        }
        public static readonly DependencyProperty ShowMenusProperty =
            DependencyProperty.Register("ShowMenus", typeof(bool), typeof(SilverPart),
            new PropertyMetadata(true, OnShowMenusChanged));

        static void OnShowMenusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverPart part = d as SilverPart;
            part.PerformLayout();
        }
        #endregion
        #region ShowActionsAsIcons (Property Hidden by Designer)
        /// <summary>
        /// If the actions are to be displayed on the header, if they are to be displayed as icons (vs. the default text representation)
        /// </summary>
        [PropertyHidden]
        public bool ShowActionsAsIcons
        {
            get { return (bool)GetValue(ShowActionsAsIconsProperty); }
            set
            {
                SetValue(ShowActionsAsIconsProperty, value); 
                OnPropertyChanged("ShowActionsAsIcons");
            }
        }
        public static readonly DependencyProperty ShowActionsAsIconsProperty =
            DependencyProperty.Register("ShowActionsAsIcons", typeof(bool), typeof(SilverPart),
            new PropertyMetadata(false));
        #endregion

        #region ActionMenuStyleKey (Property Hidden by Designer)
        /// <summary>
        /// This defines the style key for the contextual menu.
        /// </summary>
        [PropertyHidden]
        public string ActionsMenuStyleKey
        {
            get { return (string)GetValue(ActionsMenuStyleKeyProperty); }
            set 
            {
                SetValue(ActionsMenuStyleKeyProperty, value);
                OnPropertyChanged("ActionsMenuStyleKey");
            }
        }
        public static readonly DependencyProperty ActionsMenuStyleKeyProperty =
            DependencyProperty.Register("ActionsMenuStyleKey", typeof(string), typeof(SilverPart),
            new PropertyMetadata("SilverPartActions"));
        #endregion

        #region ActionsIconsStyleKey (Property Hidden by Designer)
        /// <summary>
        /// This defines the style key for the action icons.
        /// </summary>
        [PropertyHidden]
        public string ActionsIconsStyleKey
        {
            get { return (string)GetValue(ActionsIconStyleKeyProperty); }
            set
            {
                SetValue(ActionsIconStyleKeyProperty, value);
                OnPropertyChanged("ActionsIconsStyleKey");
            }
        }
        public static readonly DependencyProperty ActionsIconStyleKeyProperty =
            DependencyProperty.Register("ActionsIconsStyleKey", typeof(string), typeof(SilverPart),
            new PropertyMetadata("SilverPartIconActions"));
        #endregion
        #region IsClosable (Property Hidden by Designer)
        /// <summary>
        /// The part can be closed (hidden).  During close, this part raises the Closed event.  Note
        /// the only way to make this visible again is to use SilverPartFactory and create a new instance
        /// of the part.
        /// </summary>
        [PropertyHidden]
        public bool IsClosable
        {
            get { return (bool)GetValue(IsClosableProperty); }
            set 
            { 
                SetValue(IsClosableProperty, value);
                OnPropertyChanged("IsClosable");
            }
        }
        public static readonly DependencyProperty IsClosableProperty =
            DependencyProperty.Register("IsClosable", typeof(bool), typeof(SilverPart),
            new PropertyMetadata(false, OnIsClosableChanged));

        static void OnIsClosableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverPart part = d as SilverPart;
            part.PerformLayout();
        }
        #endregion
        #region IsCollapsable (Property Hidden by Designer)
        /// <summary>
        /// Allows the user to press a 'collapse button' (only appears if ShowActionsOnHeader is true) which toggles the IsCollapsed property between true and false.
        /// </summary>
        [PropertyHidden]
        public bool IsCollapsable
        {
            get { return (bool)GetValue(IsCollapsableProperty); }
            set 
            { 
                SetValue(IsCollapsableProperty, value);
                OnPropertyChanged("IsCollapsable");
            }
        }
        public static readonly DependencyProperty IsCollapsableProperty =
            DependencyProperty.Register("IsCollapsable", typeof(bool), typeof(SilverPart),
            new PropertyMetadata(true, OnIsCollapsableChanged));

        static void OnIsCollapsableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverPart part = d as SilverPart;
            part.PerformLayout();
        }
        #endregion



        #region HorizontalInnerMargin (Property Hidden by Designer)
        /// <summary>
        /// The horizontal margin between this part and its left/right neighbors (those in the same start/end row).
        /// </summary>
        [PropertyHidden]
        public int HorizontalInnerMargin
        {
            get { return (int)GetValue(HorizontalInnerMarginProperty); }
            set { SetValue(HorizontalInnerMarginProperty, value); }
        }
        public static readonly DependencyProperty HorizontalInnerMarginProperty =
            DependencyProperty.Register("HorizontalInnerMargin", typeof(int), typeof(SilverPart),
            new PropertyMetadata(0));
        #endregion
        #region HorizontalOuterMargin (Property Hidden by Designer)
        /// <summary>
        /// The horizontal margin between this part and the edges of the layout.  This is only ever non-zero for the outermost parts.
        /// </summary>
        [PropertyHidden]
        public int HorizontalOuterMargin
        {
            get { return (int)GetValue(HorizontalOuterMarginProperty); }
            set { SetValue(HorizontalOuterMarginProperty, value); }
        }
        public static readonly DependencyProperty HorizontalOuterMarginProperty =
            DependencyProperty.Register("HorizontalOuterMargin", typeof(int), typeof(SilverPart),
            new PropertyMetadata(0));
        #endregion
        #region VerticalInnerMargin (Property Hidden by Designer)
        /// <summary>
        /// The vertical margin between this part and its vertical neighbors above/below it (those in the same start/end column).
        /// </summary>
        [PropertyHidden]
        public int VerticalInnerMargin
        {
            get { return (int)GetValue(VerticalInnerMarginProperty); }
            set { SetValue(VerticalInnerMarginProperty, value); }
        }
        public static readonly DependencyProperty VerticalInnerMarginProperty =
            DependencyProperty.Register("VerticalInnerMargin", typeof(int), typeof(SilverPart),
            new PropertyMetadata(0));
        #endregion
        #region VerticalOuterMargin (Property Hidden by Designer)
        /// <summary>
        /// The vertical margin between this part and the edges of the layout.  This is only ever non-zero for the outermost parts.
        /// </summary>
        [PropertyHidden]
        public int VerticalOuterMargin
        {
            get { return (int)GetValue(VerticalOuterMarginProperty); }
            set { SetValue(VerticalOuterMarginProperty, value); }
        }
        public static readonly DependencyProperty VerticalOuterMarginProperty =
            DependencyProperty.Register("VerticalOuterMargin", typeof(int), typeof(SilverPart),
            new PropertyMetadata(0));
        #endregion

        #region IsBackgroundTransparent (Property Hidden by Designer)
        /// <summary>
        /// The background will be transparent instead of the default background brush if this is true
        /// </summary>
        [PropertyHidden]
        public bool IsBackgroundTransparent
        {
            get { return (bool)GetValue(IsBackgroundTransparentProperty); }
            set 
            { 
                SetValue(IsBackgroundTransparentProperty, value);
                OnPropertyChanged("IsBackgroundTransparent");
            }
        }
        public static readonly DependencyProperty IsBackgroundTransparentProperty =
            DependencyProperty.Register("IsBackgroundTransparent", typeof(bool), typeof(SilverPart),
            new PropertyMetadata(false, OnIsBackgroundTransparentChanged));

        static void OnIsBackgroundTransparentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverPart part = d as SilverPart;
            part.PerformLayout();
        }
        #endregion
        #endregion ------------------------------------------------------------------------------

        #region Templated Parts ------------------------------------------------------------------
        protected FrameworkElement silverPartRoot;

        // These are primarily here for the Collapse activity
        private RowDefinition contentRow;
        private TextBlock titleText;
        private Grid headerRoot;
        private Brush oldBackgroundBrush;
        private Border silverPartBorder;
        private ContentPresenter contentPresenter;

        // The buttons in the header that are enabled during some states of this control
        private Button actionHeaderButton;
        private Button helpHeaderButton;
        private Button collapseHeaderButton;
        private Button expandHeaderButton;
        private Button closeHeaderButton;
        #endregion

        #region Protected Members ----------------------------------------------------------------
        private SilverpartActions actions;

        /// <summary>
        /// Page Context pertaining to the page with which this part is associated.
        /// </summary>
        protected PageContext context;

        /// <summary>
        /// When a template is applied we need to know we are safe to call PerformLayout.
        /// </summary>
        private bool templateApplied;
        private bool desiredShowActionsOnHeader;

        /// <summary>
        /// The portal settings that provide the defaults for every part type.
        /// </summary>
        protected TorveNor.ServiceLayer.Services.Portal.PortalSettings portalSettings;

        private bool isPartInitialized;

        protected string[] listenerIds;

        private List<ContextMenuItem> actionsMenuItems = new List<ContextMenuItem>();
        #endregion

        #region Events ---------------------------------------------------------------------------
        /// <summary>
        /// Raised when the user attempts to close this part via the 'close button'
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Raised when the menu related to this part is shown
        /// </summary>
        public event EventHandler MenuShown;

        /// <summary>
        /// Raised when the menu related to this part is hidden
        /// </summary>
        public event EventHandler MenuHidden;
        #endregion

        #region Public Methods -------------------------------------------------------------------
        /// <summary>
        /// Handler when the part is loaded
        /// </summary>
        private void OnSilverPartLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnSilverPartLoaded;
            PageContext context = Providers.Extenders.GetProvidedStuff<PageContext>(this);

            // When no page context is provided by an ancestor, one is built from the host
            // parameters for registration id and folder id.
            if (context == null)
            {
                context = new PageContext(SilverUtils.GetHostParameter(SilverUtils.SilverApplication.ElementRegistrationIdKey, String.Empty), SilverUtils.GetHostParameter(SilverUtils.SilverApplication.FolderIdKey, null));
            }
            // Parts with DelayedInitialization set must call InitializePart themselves.
            if (!DelayedInitialization)
                InitializePart(context);
        }

        /// <summary>
        /// Stores the page context, picks the theme style key from the part type, and then applies
        /// portal defaults. isPartInitialized is set last, so a part type change made during this
        /// call does not restyle the part twice.
        /// </summary>
        public virtual void InitializePart(PageContext context) 
        {

            this.context = context;

            if( silverPartType == SilverPartType.Base )
            {
                Themes.ThemeManager.SetStyleKey(this, "SilverPart");
            } 
            else if( silverPartType == SilverPartType.Container )
            {
                Themes.ThemeManager.SetStyleKey(this, "SilverPart_Type3");
            }
            else if (silverPartType == SilverPartType.Child)
            {
                Themes.ThemeManager.SetStyleKey(this, "SilverPart_Type2");
            }
            else if (silverPartType == SilverPartType.Chromeless)
            {
                Themes.ThemeManager.SetStyleKey(this, "SilverPart_Chromeless");
            }

            // Without a portal settings service, the part keeps its registered defaults and any
            // designer values.
            if(LocalServicesHelper.PortalSettingsService != null )
            {
                this.portalSettings = LocalServicesHelper.PortalSettingsService.PortalSettings;
                UpdateSilverPartProperties();
            }

            this.isPartInitialized = true;
        }

        /// <summary>
        /// Allows this part to provide the set of action items that comprise the default menu
        /// Override to provide items for different parts
        /// </summary>
        public virtual ContextMenuItem[] GetActionsMenuItems()
        {
            return new ContextMenuItem[] { };
        }

        /// <summary>
        /// Allows the part to be aware of its positioning in the overall layout.  This was initially used to correct some spacing issues.
        /// </summary>
        public void SetPosition(SilverFormComponentPosition position)
        {
            // Margins are recomputed only when the position actually changes.
            if (this.position == position)
                return;
            this.position = position;
            UpdatePositionBasedMargins();
        }
        /// <summary>
        /// The default position marks every edge as outer, which matches a part that is alone on
        /// the page.
        /// </summary>
        protected SilverFormComponentPosition position = SilverFormComponentPosition.Left | SilverFormComponentPosition.Right | SilverFormComponentPosition.Top | SilverFormComponentPosition.Bottom;

        /// <summary>
        /// This method is called to determine if there are any unsaved changes, if this part does not use the DSC framework, this method
        /// is pretty much a 'formality', only checking a dirty flag, as implemented by SilverPartBase.
        /// </summary>
        public virtual bool PromptToSaveChanges()
        {
            return false;
        }

        private string currentVisualState = "Normal";
        /// <summary>
        /// Designer-facing nullable settings are routed here. A concrete value is pushed into the
        /// matching display property. Null means "Use portal settings" and re-runs
        /// UpdateSilverPartProperties so the portal default for the part type is applied again.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "SilverPartType")
            {
                // Before InitializePart runs, the style key and defaults are applied there
                // instead, so a type change here is ignored.
                if (isPartInitialized)
                {
                    if (silverPartType == SilverPartType.Base)
                    {
                        Themes.ThemeManager.SetStyleKey(this, "SilverPart");
                    }
                    else if (silverPartType == SilverPartType.Container)
                    {
                        Themes.ThemeManager.SetStyleKey(this, "SilverPart_Type3");
                    }
                    else if (silverPartType == SilverPartType.Child)
                    {
                        Themes.ThemeManager.SetStyleKey(this, "SilverPart_Type2");
                    }
                    else if (silverPartType == SilverPartType.Chromeless)
                    {
                        Themes.ThemeManager.SetStyleKey(this, "SilverPart_Chromeless");
                    }
                    this.UpdateSilverPartProperties();
                }
            }
            else if (e.PropertyName == "HasDarkTheme")
            {
                // Null maps to Unset, which clears any explicit flavour on this part.
                Themes.Background themeFlavor = Themes.Background.Unset;
                if (hasDarkTheme.HasValue)
                {
                    if (hasDarkTheme.Value)
                        themeFlavor = Themes.Background.Dark;
                    else
                        themeFlavor = Themes.Background.Light;
                }
                NorbeTix.UI.Themes.ThemeManager.SetFlavour(this, themeFlavor);
            }
            else if (e.PropertyName == "HideActionMenu")
            {
                if (hideActionMenu.HasValue)
                {
                    this.ShowMenus = !hideActionMenu.Value;
                }
                else
                {
                    this.UpdateSilverPartProperties();
                }
            }
            else if (e.PropertyName == "ActionsAsIcons")
            {
                if (actionsAsIcons.HasValue)
                {
                    this.ShowActionsAsIcons = actionsAsIcons.Value;
                }
                else
                {
                    this.UpdateSilverPartProperties();
                }
            }
            else if (e.PropertyName == "HideTitleBar")
            {
                if (hideTitleBar.HasValue)
                {
                    this.IsHeaderVisible = !hideTitleBar.Value;
                }
                else
                {
                    this.UpdateSilverPartProperties();
                }
            }
            else if (e.PropertyName == "HasSmallTitleBar")
            {
                if (hasSmallTitlebar.HasValue)
                {
                    this.SmallTitle = hasSmallTitlebar.Value;
                }
                else
                {
                    this.UpdateSilverPartProperties();
                }
            } 
            else if (e.PropertyName == "ActionsOnTitlebar")
            {
                if (actionsOnTitlebar.HasValue)
                {
                    this.ShowActionsOnHeader = actionsOnTitlebar.Value;
                }
                else
                {
                    this.UpdateSilverPartProperties();
                }
            } 
            else if (e.PropertyName == "IsSilverPartClosable")
            {
                if (isClosable.HasValue)
                {
                    this.IsClosable = isClosable.Value;
                }
                else
                {
                    this.UpdateSilverPartProperties();
                }
            }
            else if (e.PropertyName == "IsSilverPartCollapsable")
            {
                if (isCollapsable.HasValue)
                {
                    this.IsCollapsable = isCollapsable.Value;
                }
                else
                {
                    this.UpdateSilverPartProperties();
                }
            }
            else if (e.PropertyName == "IsTransparent")
            {
                if (isTransparent.HasValue)
                {
                    this.IsBackgroundTransparent = isTransparent.Value;
                }
                else
                {
                    this.UpdateSilverPartProperties();
                }
            }
            else if (e.PropertyName == "UseCustomTitle")
            {
                this.UpdateTitleLayout();
            }
        }

        /// <summary>
        /// Updates this parts properties to reflect its type unless its property values
        /// does not contain a value (i.e. Use Portal Settings).
        /// </summary>
        private void UpdateSilverPartProperties()
        {
            if (portalSettings == null)
                return;
            
            // Only a dark default is applied here. A light default does not reset a flavour that
            // is already dark.
            if (!hasDarkTheme.HasValue)
            {
                bool isDark = false;

                if (silverPartType == SilverPartType.Base)
                    isDark = portalSettings.SilverPartBaseHasDarkTheme;
                else if (silverPartType == SilverPartType.Container)
                    isDark = portalSettings.SilverPartContainerHasDarkTheme;
                else if (silverPartType == SilverPartType.Child)
                    isDark = portalSettings.SilverPartChildHasDarkTheme;
                else if (silverPartType == SilverPartType.Chromeless)
                    isDark = portalSettings.SilverPartChromelessHasDarkTheme;

                var themeFlavor = Themes.ThemeManager.GetFlavour(this);

                if (isDark && themeFlavor != Themes.Background.Dark)
                {
                    Themes.ThemeManager.SetFlavour(this, Themes.Background.Dark);
                }
            }

            if(!actionsAsIcons.HasValue)
            {
                if( silverPartType == SilverPartType.Base )
                    ShowActionsAsIcons = portalSettings.SilverPartBaseShowActionsAsIcons;
                else if( silverPartType == SilverPartType.Container )
                    ShowActionsAsIcons = portalSettings.SilverPartContainerShowActionsAsIcons;
                else if (silverPartType == SilverPartType.Child)
                    ShowActionsAsIcons = portalSettings.SilverPartChildShowActionsAsIcons;
                else if (silverPartType == SilverPartType.Chromeless)
                    ShowActionsAsIcons = portalSettings.SilverPartChromelessShowActionsAsIcons;
            }

            if (!hideTitleBar.HasValue)
            {
                if( silverPartType == SilverPartType.Base )
                    IsHeaderVisible = !portalSettings.SilverPartBaseHideHeader;
                else if( silverPartType == SilverPartType.Container )
                    IsHeaderVisible = !portalSettings.SilverPartContainerHideHeader;
                else if (silverPartType == SilverPartType.Child)
                    IsHeaderVisible = !portalSettings.SilverPartChildHideHeader;
                else if (silverPartType == SilverPartType.Chromeless)
                    IsHeaderVisible = !portalSettings.SilverPartChromelessHideHeader;
            }

            if (!hasSmallTitlebar.HasValue)
            {
                if( silverPartType == SilverPartType.Base )
                    SmallTitle = portalSettings.SilverPartBaseSmallTitle;
                else if( silverPartType == SilverPartType.Container )
                    SmallTitle = portalSettings.SilverPartContainerSmallTitle;
                else if (silverPartType == SilverPartType.Child)
                    SmallTitle = portalSettings.SilverPartChildSmallTitle;
                else if (silverPartType == SilverPartType.Chromeless)
                    SmallTitle = portalSettings.SilverPartChromelessSmallTitle;
            }

            if (!actionsOnTitlebar.HasValue)
            {
                if( silverPartType == SilverPartType.Base )
                    ShowActionsOnHeader = portalSettings.SilverPartBaseShowActionsOnHeader;
                else if( silverPartType == SilverPartType.Container )
                    ShowActionsOnHeader = portalSettings.SilverPartContainerShowActionsOnHeader;
                else if (silverPartType == SilverPartType.Child)
                    ShowActionsOnHeader = portalSettings.SilverPartChildShowActionsOnHeader;
                else if (silverPartType == SilverPartType.Chromeless)
                    ShowActionsOnHeader = portalSettings.SilverPartChromelessShowActionsOnHeader;
            }

            if (!hideActionMenu.HasValue)
            {
                if( silverPartType == SilverPartType.Base )
                    ShowMenus = !portalSettings.SilverPartBaseHideActionMenu;
                else if( silverPartType == SilverPartType.Container )
                    ShowMenus = !portalSettings.SilverPartContainerHideActionMenu;
                else if (silverPartType == SilverPartType.Child)
                    ShowMenus = !portalSettings.SilverPartChildHideActionMenu;
                else if (silverPartType == SilverPartType.Chromeless)
                    ShowMenus = !portalSettings.SilverPartChromelessHideActionMenu;
            }

            if (!isClosable.HasValue)
            {
                if( silverPartType == SilverPartType.Base )
                    IsClosable = portalSettings.SilverPartBaseIsClosable;
                else if( silverPartType == SilverPartType.Container )
                    IsClosable = portalSettings.SilverPartContainerIsClosable;
                else if (silverPartType == SilverPartType.Child)
                    IsClosable = portalSettings.SilverPartChildIsClosable;
                else if (silverPartType == SilverPartType.Chromeless)
                    IsClosable = portalSettings.SilverPartChromelessIsClosable;
            }

            if (!isCollapsable.HasValue)
            {
                if( silverPartType == SilverPartType.Base )
                    IsCollapsable = portalSettings.SilverPartBaseIsCollapsable;
                else if( silverPartType == SilverPartType.Container )
                    IsCollapsable = portalSettings.SilverPartContainerIsCollapsable;
                else if (silverPartType == SilverPartType.Child)
                    IsCollapsable = portalSettings.SilverPartChildIsCollapsable;
                else if (silverPartType == SilverPartType.Chromeless)
                    IsCollapsable = portalSettings.SilverPartChromelessIsCollapsable;
            }

            if (!isTransparent.HasValue)
            {
                if( silverPartType == SilverPartType.Base )
                    IsBackgroundTransparent = portalSettings.SilverPartBaseIsTransparent;
                else if( silverPartType == SilverPartType.Container )
                    IsBackgroundTransparent = portalSettings.SilverPartContainerIsTransparent;
                else if (silverPartType == SilverPartType.Child)
                    IsBackgroundTransparent = portalSettings.SilverPartChildIsTransparent;
                else if (silverPartType == SilverPartType.Chromeless)
                    IsBackgroundTransparent = portalSettings.SilverPartChromelessIsTransparent;
            }

            // These are always set, no defaults.
            if( silverPartType == SilverPartType.Base )
            {
                VerticalOuterMargin = portalSettings.SilverPartBaseVerticalMarginAtBorder;
                HorizontalOuterMargin = portalSettings.SilverPartBaseHorizontalMarginAtBorder;
                VerticalInnerMargin = portalSettings.SilverPartBaseVerticalMarginInside;
                HorizontalInnerMargin = portalSettings.SilverPartBaseHorizontalMarginInside;
            }
            else if( silverPartType == SilverPartType.Container )
            {
                VerticalOuterMargin = portalSettings.SilverPartContainerVerticalMarginAtBorder;
                HorizontalOuterMargin = portalSettings.SilverPartContainerHorizontalMarginAtBorder;
                VerticalInnerMargin = portalSettings.SilverPartContainerVerticalMarginInside;
                HorizontalInnerMargin = portalSettings.SilverPartContainerHorizontalMarginInside;
            }
            else if (silverPartType == SilverPartType.Child)
            {
                VerticalOuterMargin = portalSettings.SilverPartChildVerticalMarginAtBorder;
                HorizontalOuterMargin = portalSettings.SilverPartChildHorizontalMarginAtBorder;
                VerticalInnerMargin = portalSettings.SilverPartChildVerticalMarginInside;
                HorizontalInnerMargin = portalSettings.SilverPartChildHorizontalMarginInside;
            }
            else if (silverPartType == SilverPartType.Chromeless)
            {
                VerticalOuterMargin = portalSettings.SilverPartChromelessVerticalMarginAtBorder;
                HorizontalOuterMargin = portalSettings.SilverPartChromelessHorizontalMarginAtBorder;
                VerticalInnerMargin = portalSettings.SilverPartChromelessVerticalMarginInside;
                HorizontalInnerMargin = portalSettings.SilverPartChromelessHorizontalMarginInside;
            }

            // Margins are reapplied last, because the four margin values set above feed into the
            // position-based margin calculation.
            UpdatePositionBasedMargins();
        }

        /// <summary>
        /// Defines the type of this part, which selects its style and the portal settings it uses.
        /// </summary>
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
        /// Use this property to customize how the parts displays (i.e. Small vs Large titlebar), is a UI only property
        /// and thus there are no guidelines on how the type impacts this part, this property provides parts with
        /// an opportunity to customize how they appear.  This basically injects a new part style like thing, where no
        /// extenision is realy required on  each part.
        /// </summary>
        [WritableValue]
        [PropertyClassification(3, "Hide Actions Menu", new string[] { "Settings" })]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? HideActionMenu
        {
            get { return hideActionMenu; }
            set
            {
                hideActionMenu = value;
                OnPropertyChanged("HideActionMenu");
            }
        }

        /// <summary>
        /// Use this property to customize how the parts displays (i.e. Show actions as icons vs. text), is a UI only property
        /// and thus there are no guidelines on how the type impacts this part, this property provides parts with
        /// an opportunity to customize how they appear.  This basically injects a new part style like thing, where no
        /// extenision is realy required on  each part.
        /// </summary>
        [WritableValue]
        [PropertyClassification(4, "Show Actions as Icons", new string[] { "Settings" })]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? ActionsAsIcons
        {
            get { return actionsAsIcons; }
            set
            {
                actionsAsIcons = value;
                OnPropertyChanged("ActionsAsIcons");
            }
        }

        /// <summary>
        /// Use this property to customize how the parts displays (i.e. Show actions as icons on the titlebar vs. the floating tray thing), 
        /// is a UI only property
        /// and thus there are no guidelines on how the type impacts this part, this property provides parts with
        /// an opportunity to customize how they appear.  This basically injects a new part style like thing, where no
        /// extenision is realy required on  each part.
        /// </summary>
        [WritableValue]
        [PropertyClassification(6, "Use Small Titlebar", new string[] { "Settings" })]
        [PropertyHiddenByValue("HideTitleBar", true, true)]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? HasSmallTitleBar
        {
            get { return this.hasSmallTitlebar; }
            set
            {
                this.hasSmallTitlebar = value;
                OnPropertyChanged("HasSmallTitleBar");
            }
        }

        /// <summary>
        /// Use this property to customize how the parts displays (i.e. Hide the titlebar), 
        /// is a UI only property
        /// and thus there are no guidelines on how the type impacts this part, this property provides parts with
        /// an opportunity to customize how they appear.  This basically injects a new part style like thing, where no
        /// extenision is realy required on  each part.
        /// </summary>
        [WritableValue]
        [PropertyClassification(5, "Hide Titlebar", new string[] { "Settings" })]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? HideTitleBar
        {
            get { return hideTitleBar; }
            set
            {
                hideTitleBar = value;
                OnPropertyChanged("HideTitleBar");
            }
        }

        /// <summary>
        /// Use this property to customize how the parts titlebar displays (i.e. Show actions icons on the titlebar), 
        /// is a UI only property
        /// and thus there are no guidelines on how the type impacts this part, this property provides parts with
        /// an opportunity to customize how they appear.  This basically injects a new part style like thing, where no
        /// extenision is realy required on  each part.
        /// </summary>
        [WritableValue]
        [PropertyClassification(7, "Show Titlebar Controls", new string[] { "Settings" })]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyHiddenByValue("HideTitleBar", true, true)]
        public bool? ActionsOnTitlebar
        {
            get { return actionsOnTitlebar; }
            set
            {
                actionsOnTitlebar = value;
                OnPropertyChanged("ActionsOnTitlebar");
            }
        }

        /// <summary>
        /// Use this property to customize whether the part can be closed, or use the portal settings.
        /// </summary>
        [WritableValue]
        [PropertyClassification(8, "Is Closable", new string[] { "Settings" })]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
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
        /// Use this property to customize whether the part can be collapsed, or use the portal settings.
        /// </summary>
        [WritableValue]
        [PropertyClassification(9, "Is Collapsable", new string[] { "Settings" })]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? IsSilverPartCollapsable
        {
            get { return isCollapsable; }
            set
            {
                isCollapsable = value;
                OnPropertyChanged("IsSilverPartCollapsable");
            }
        }

        /// <summary>
        /// Use this property to customize how the parts displays (i.e. Has a dark theme or a light theme), 
        /// is a UI only property
        /// and thus there are no guidelines on how the type impacts this part, this property provides parts with
        /// an opportunity to customize how they appear.  This basically injects a new part style like thing, where no
        /// extenision is realy required on  each part.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Use Dark Theme", new string[] { "Settings" })]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? HasDarkTheme
        {
            get { return hasDarkTheme; }
            set
            {
                hasDarkTheme = value;
                OnPropertyChanged("HasDarkTheme");
            }
        }

        /// <summary>
        /// Use this property to customize how the parts displays (i.e. Shadow is visible), 
        /// is a UI only property
        /// and thus there are no guidelines on how the type impacts this part, this property provides parts with
        /// an opportunity to customize how they appear.  This basically injects a new part style like thing, where no
        /// extenision is realy required on  each part.
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Shadow Is Visible", new string[] { "Settings" })]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? ShowShadow
        {
            get { return showShadow; }
            set
            {
                showShadow = value;
                OnPropertyChanged("ShowShadow");
            }
        }

        /// <summary>
        /// Use this property to customize how the parts displays (i.e. Shows up with a white background or a transparent background), 
        /// is a UI only property
        /// and thus there are no guidelines on how the type impacts this part, this property provides parts with
        /// an opportunity to customize how they appear.  This basically injects a new part style like thing, where no
        /// extenision is realy required on  each part.
        /// </summary>
        [WritableValue]
        [PropertyClassification(12, "Use Transparent Background", new string[] { "Settings" })]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? IsTransparent
        {
            get { return this.isTransparent; }
            set
            {
                this.isTransparent = value;
                OnPropertyChanged("IsTransparent");
            }
        }

        /// <summary>
        /// Use this property to customize how the parts displays (i.e. Allow the TItle to be set to the title given here or reference a data element to find the title) 
        /// is a UI only property
        /// and thus there are no guidelines on how the type impacts this part, this property provides parts with
        /// an opportunity to customize how they appear.  This basically injects a new part style like thing, where no
        /// extenision is realy required on  each part.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Use Custom Title", new string[] { "Settings" })]
        public bool UseCustomTitle
        {
            get { return this.useCustomTitle; }
            set
            {
                this.useCustomTitle = value; OnPropertyChanged("UseCustomTitle");
            }
        }

        private double designerRequestedHeight = Double.NaN;
        /// <summary>
        /// This value to defines the Height of the part in the designer, so that when this part is shown the specified height is used.  This
        /// value is configurable via the portal as these parts have proper height (25 when header bar isn't visible and thus a 25 height when collapsed w/ visible header bar, else the height
        /// as defined here).
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Height", new string[] { "Size and Tabs" })]
        public double DesignerRequestedHeight
        {
            // NaN means no designer value has been set, and the current requested height is
            // reported instead.
            get 
            {
                if (Double.IsNaN(designerRequestedHeight))
                    return RequestedHeight;
                else return designerRequestedHeight; 
            }
            set
            { 
                designerRequestedHeight = value;
                if (!Double.IsNaN(designerRequestedHeight)) 
                    RequestedHeight = designerRequestedHeight;
            }
        }

        private double designerRequestedMaxHeight = Double.NaN;
        /// <summary>
        /// This value configures the Maximum Height for this part from Designer. 
        /// <see cref="SilverFornComponentBase.RequestedMaxHeight"/>
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Maximum Height", new string[] { "Size and Tabs", "Maximum" })]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        public double DesignerRequestedMaxHeight
        {
            // An unset maximum falls back to the designer height.
            get 
            {
                if (Double.IsNaN(designerRequestedMaxHeight))
                    return DesignerRequestedHeight;
                else return designerRequestedMaxHeight; 
            }
            set
            { 
                designerRequestedMaxHeight = value;
                if (!Double.IsNaN(designerRequestedMaxHeight)) 
                    RequestedMaxHeight = designerRequestedMaxHeight;
            }
        }

        private double designerRequestedMinHeight = Double.NaN;
        /// <summary>
        /// This value configures the Minimum Height for this part from Designer. 
        /// <see cref="SilverFornComponentBase.RequestedMinHeight"/>
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Minimum Height", new string[] { "Size and Tabs", "Minimum" })]
        [PropertyHiddenByValue("SetMinSize", true, false)]
        public double DesignerRequestedMinHeight
        {
            // An unset minimum falls back to the designer height.
            get 
            {
                if (Double.IsNaN(designerRequestedMinHeight))
                    return DesignerRequestedHeight;
                else return designerRequestedMinHeight; 
            }
            set
            { 
                designerRequestedMinHeight = value;
                if (!Double.IsNaN(designerRequestedMinHeight)) 
                    RequestedMinHeight = designerRequestedMinHeight;
            }
        }
        #endregion

#region Protected/Private Members ------------
        #region Public Methods ------------
        /// <summary>
        ///   <para>When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application.</para>
        /// </summary>
        public override void OnApplyTemplate()
        {
            UnsubscribeToTemplatePartEvents();

            base.OnApplyTemplate();

            // The flag is set before layout runs, because PerformLayout and UpdatePartsLayout do
            // nothing until it is true.
            this.templateApplied = true;

            this.silverPartRoot = (FrameworkElement)this.GetTemplateChild("PART_Root");
            this.contentRow = (RowDefinition)this.GetTemplateChild("PART_ContentRow");
            this.titleText = (TextBlock)this.GetTemplateChild("PART_TitleText");
            this.headerRoot = (Grid)this.GetTemplateChild("PART_HeaderRoot");

            this.actionHeaderButton = (Button)this.GetTemplateChild("PART_ActionHeaderButton");
            this.helpHeaderButton = (Button)this.GetTemplateChild("PART_HelpHeaderButton");
            this.collapseHeaderButton = (Button)this.GetTemplateChild("PART_CollapseHeaderButton");
            this.expandHeaderButton = (Button)this.GetTemplateChild("PART_ExpandHeaderButton");
            this.closeHeaderButton = (Button)this.GetTemplateChild("PART_CloseHeaderButton");

            this.silverPartBorder = (Border)this.GetTemplateChild("Border");

            this.contentPresenter = (ContentPresenter)this.GetTemplateChild("PART_ContentPresenter");

            SubscribeToTemplatePartEvents();

            if (this.silverPartBorder != null)
            {
                // The template's own background brush is kept so that turning transparency off can
                // restore it.
                this.oldBackgroundBrush = silverPartBorder.Background;
            }
            
            PerformLayout();
            UpdatePositionBasedMargins();
        }

        /// <summary>
        /// Edges that touch the layout border get the outer margin, while edges facing a neighbour
        /// get the inner margin. For example, with position Top|Left, outer margins of 10 and inner
        /// margins of 4, the margin is Left 10, Top 10, Right 4, Bottom 4. Until the template root
        /// exists, nothing is set.
        /// </summary>
        protected virtual void UpdatePositionBasedMargins()
        {
            if(silverPartRoot == null)
                return;

            Thickness newMargins = new Thickness();
            newMargins.Top = (position & SilverFormComponentPosition.Top) == SilverFormComponentPosition.Top ? VerticalOuterMargin : VerticalInnerMargin;
            newMargins.Bottom = (position & SilverFormComponentPosition.Bottom) == SilverFormComponentPosition.Bottom ? VerticalOuterMargin : VerticalInnerMargin;
            newMargins.Left = (position & SilverFormComponentPosition.Left) == SilverFormComponentPosition.Left ? HorizontalOuterMargin : HorizontalInnerMargin;
            newMargins.Right = (position & SilverFormComponentPosition.Right) == SilverFormComponentPosition.Right ? HorizontalOuterMargin : HorizontalInnerMargin;
            silverPartRoot.Margin = newMargins;
        }
        
        /// <summary>
        /// A part can call this method to close itself
        /// </summary>
        public virtual void Close()
        {
            HideLayerActionMenu();
            this.Visibility = Visibility.Collapsed;
            NotificationBusUtils.RemoveListeners(this);

            if (null != Closed)
                Closed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the menu containing all of the action items defined for this part
        /// </summary>
        public virtual void ShowActionsMenu(UIElement target)
        {
            if (!HasActions)
                return;
            ContextMenuView menu = new ContextMenuView(GetActionsMenuItems());
            menu.StickTo = GlobalRelativePoint.Create(target, (-15), 15);
            menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            menu.VerticalAlignment = VerticalAlignment.Top;
            menu.AutoCloseMenu = true;
            menu.AutoHideMenu = true;
            // MenuHidden is raised with the menu as sender, matching MenuShown.
            menu.MenuHidden += delegate(ContextMenuView s, ContextMenuHiddenEventArgs e)
            {
                if (MenuHidden != null)
                    MenuHidden(menu, EventArgs.Empty);
            };
            menu.Show();

            if (MenuShown != null)
                MenuShown(menu, EventArgs.Empty);
        }

        /// <summary>
        /// Shows contextual help information for the part.  This is typically initiated by the user hitting a help button and is useful for users to get quick 
        /// descriptions about the part they are looking at.
        /// </summary>
        public virtual void ShowHelp()
        {
            // override in a parts to allow display of contextual help information
            MessageBox.Show("Showing help for silverpart");
        }
        #endregion

        #region Private Methods
        private void SubscribeToTemplatePartEvents()
        {
            if (this.expandHeaderButton != null)
            {
                this.expandHeaderButton.Click += OnExpandHeaderButtonClick;
            }

            if (this.helpHeaderButton != null)
            {
                this.helpHeaderButton.Click += OnHelpHeaderButtonClick;
            }

            if (this.collapseHeaderButton != null)
            {
                this.collapseHeaderButton.Click += OnCollapseHeaderButtonClick;
            }

            if (this.actionHeaderButton != null)
            {
                this.actionHeaderButton.Click += OnActionHeaderButtonClick;
            }

            if (null != this.headerRoot)
            {
                this.headerRoot.SizeChanged += OnHeaderRootSizeChanged;
            }
        }

        private void UnsubscribeToTemplatePartEvents()
        {
            if (this.expandHeaderButton != null)
            {
                this.expandHeaderButton.Click -= OnExpandHeaderButtonClick;
            }

            if (this.helpHeaderButton != null)
            {
                this.helpHeaderButton.Click -= OnHelpHeaderButtonClick;
            }

            if (this.collapseHeaderButton != null)
            {
                this.collapseHeaderButton.Click -= OnCollapseHeaderButtonClick;
            }

            if (this.actionHeaderButton != null)
            {
                this.actionHeaderButton.Click -= OnActionHeaderButtonClick;
            }

            if (null != this.headerRoot)
            {
                this.headerRoot.SizeChanged -= OnHeaderRootSizeChanged;
            }
        }

        /// <summary>
        /// Force a layout pass
        /// </summary>
        private void PerformLayout()
        {
            if (!this.templateApplied)
                return;

            UpdatePartsLayout();
        }

        /// <summary>
        /// Update the layout of the part title (or other feature controlling the title).
        /// </summary>
        private void UpdateTitleLayout()
        {
            // Template parts are required here, because the title is measured against headerRoot
            // and titleText.
            if (!this.templateApplied || null == this.headerRoot)
                return;

            string titleAndCollapsed = GetTitle();
            // The 100 pixels subtracted from the header width leave room for the header buttons
            // beside the title.
            string oneRowTitle = GetTextOnOneRow(titleAndCollapsed, this.titleText.FontFamily, this.titleText.FontSize, this.titleText.FontWeight,
                                                  this.headerRoot.ActualWidth - 100);

            // The full title becomes a tooltip only when the collapsed header is showing a
            // shortened title, so the user can still read the whole text.
            if (this.IsCollapsed && this.IsHeaderVisible && this.titleText != null && oneRowTitle != titleAndCollapsed)
            {

                ToolTip toolTip = new ToolTip();
                Themes.ThemeManager.SetStyleKey(toolTip, "ToolTip");
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                toolTip.PlacementTarget = this.headerRoot;
                toolTip.Content = this.Title;
                ToolTipService.SetToolTip(this.titleText, toolTip);   
            }
            else
            { //remove the tooltip in case the layout change from collapsed to expanded or something.
                // The tooltip is cleared in every other case, so an expanded part or a title that
                // fits never keeps a stale tooltip.
                ToolTipService.SetToolTip(this.titleText, null);
            }

            UpdatePartsLayout();
        }

        /// <summary>
        /// Update the layout of all of the parts belonging to this silverpart.
        /// </summary>
        private void UpdatePartsLayout()
        {
            if (!this.templateApplied)
                return;

            if (this.silverPartBorder != null)
            {
                if (this.IsBackgroundTransparent == true)
                {
                    this.silverPartBorder.Background = new SolidColorBrush(Colors.Transparent);
                }
                else
                {
                    this.silverPartBorder.Background = this.oldBackgroundBrush;
                }
            }

            if (null != this.contentRow && null != this.titleText && null != this.headerRoot)
            {
                string titleAndCollapsed = GetTitle();

                if (this.IsCollapsed == false)
                {
                    // normal layout, neither collapsed nor anything being weird.
                    if (this.IsHeaderVisible == true)
                    {
                        this.titleText.Text = titleAndCollapsed;
                        this.headerRoot.Visibility = Visibility.Visible;

                        SetTitleSize();
                    }
                    else
                    {
                        this.headerRoot.Visibility = Visibility.Collapsed;
                    }
                    this.contentPresenter.Visibility = Visibility.Visible;
                    this.contentRow.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    // You are collapsed.
                    this.contentPresenter.Visibility = Visibility.Collapsed;
                    this.contentRow.Height = new GridLength(0, GridUnitType.Pixel);

                    if (this.IsHeaderVisible == true)
                    {
                        // The collapsed header shows the one-row version of the title, matching
                        // the tooltip check in UpdateTitleLayout.
                        this.titleText.Text = GetTextOnOneRow(titleAndCollapsed, this.titleText.FontFamily, this.titleText.FontSize, this.titleText.FontWeight, this.headerRoot.ActualWidth - 100);
                    }

                    this.headerRoot.Visibility = Visibility.Visible;
                    SetTitleSize();
                }
            }

            // RequestedHeight depends on the collapsed state, so height listeners are notified
            // after every layout pass.
            OnPropertyChanged("RequestedHeight");
            OnPropertyChanged("DesignerRequestedHeight");

            UpdateSiblingsLayout();
        }

        /// <summary>
        /// With UseCustomTitle and a page context, a string value from the folder data pair named
        /// by FolderDataName replaces the translated title. A missing pair or a non-string value
        /// falls back to PartTitle.
        /// </summary>
        private string GetTitle()
        {
            string title = this.PartTitle;

            if (this.UseCustomTitle && this.context != null)
            {
                object titleVal = null;
                TorveNor.ServiceLayer.Services.ContextData.DataPair dataPair = FolderDataHelper.GetDataElement(context.FolderId, this.FolderDataName);
                if (dataPair != null)
                {
                    titleVal = dataPair.OutputValue as string;
                }

                if (titleVal != null)
                    title = titleVal as string;
            }
            return title;
        }

        /// <summary>
        /// The small title bar uses a 19-pixel minimum header height and a 12-point font. The
        /// normal bar uses 25 pixels and a 14-point font.
        /// </summary>
        private void SetTitleSize()
        {
            if (this.SmallTitle)
            {
                this.headerRoot.MinHeight = 19;
                if (this.titleText != null)
                    this.titleText.FontSize = 12;
            }
            else
            {
                this.headerRoot.MinHeight = 25;
                if (this.titleText != null)
                    this.titleText.FontSize = 14;
            }
        }

        /// <summary>
        /// Shortens text to fit availableWidth by dropping characters from the end and appending "
        /// ..." until the measured width is below the limit. Each pass removes one more character.
        /// For example, "Quarterly Report" (16 characters) becomes "Quarterly Repo ..." on the
        /// first pass and "Quarterly Rep ..." on the second. A width of zero or less skips trimming
        /// entirely.
        /// </summary>
        private string GetTextOnOneRow(string text, FontFamily fontFamily, double fontSize, FontWeight fontWeight, double avilableWidth)
        {
            TextBlock tb = new TextBlock();
            tb.FontFamily = fontFamily;
            tb.FontSize = fontSize;
            tb.FontWeight = fontWeight;
            tb.Text = text;
            int subtract = 0;
            if (avilableWidth > 0)
            {
                // The loop stops once the text fits or once only one character of the original
                // would remain, so it always ends.
                while (tb.ActualWidth >= avilableWidth && (text.Length - 1 - subtract) > 0)
                {
                    subtract += 1;
                    tb.Text = text.Remove(text.Length - 1 - subtract, 1 + subtract) + " ...";
                    // The text block is re-measured with unbounded size so ActualWidth reflects
                    // the new text before the next comparison.
                    tb.Measure(new Size(double.MaxValue, double.MaxValue));
                }
            }

            // If no characters of the original text are left to show, an empty string is returned
            // instead of a bare " ...".
            return (text.Length - 1 - subtract) > 0 ? tb.Text : String.Empty;
        }

        #region Event callbacks
        private void OnHeaderRootSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateTitleLayout();
        }

        private bool? hasDarkTheme;
        private bool? actionsAsIcons;
        private bool? showShadow;
        private bool? hideTitleBar;
        private bool? actionsOnTitlebar;
        private bool? hasSmallTitlebar;
        private bool? hideActionMenu;
        private bool? isClosable;
        private bool? isCollapsable;
        private bool? isTransparent;
        private bool useCustomTitle;

        /// <summary>
        /// In design mode, and when the part has no close, collapse, action or help control to
        /// show, hovering changes nothing.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (IsInDesignMode)
                return;

            bool hideControl = this.IsClosable == false &&
                                this.IsCollapsable == false &&
                                this.HasActions == false &&
                                this.HasHelp == false;

            if (hideControl == true)
                return;

            // The hover state and the layer tray are used only when menus are enabled and actions
            // are not placed on the header.
            if (this.ShowMenus && !this.ShowActionsOnHeader)
            {
                currentVisualState = "MouseOver";
                VisualStateManager.GoToState(this, currentVisualState, true);
                UpdatePartsLayout();
                ShowLayerActionMenu();
            }
        }

        private void OnSilverPartMouseLeave(object sender, MouseEventArgs e)
        {
            if (this.ShowMenus && this.ShowActionsOnHeader == false)
            {
                HideLayerActionMenu();
                currentVisualState = "Normal";
                VisualStateManager.GoToState(this, currentVisualState, true);

                UpdatePartsLayout();
            }
        }

        private void ChangeVisualState(bool useTransitions)
        {
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
        }

        /// <summary>
        /// Mouse tracking is detached first, so no mouse move can reach a tray that is being
        /// disposed.
        /// </summary>
        private void HideLayerActionMenu()
        {
            DetachFromVisualRootEvents();
            IAdornerLayerProvider provider = Providers.Extenders.GetProvidedStuff<IAdornerLayerProvider>(this);
            if( provider != null )
            {
                IAdornerLayer adornerLayer = provider.GetAdornerLayer(SILVERPART_MENU_LAYER);
                if( adornerLayer != null )
                {
                    adornerLayer.RemoveAdorners(silverPartBorder ?? (UIElement) this);
                }
            }

            // Clearing the field lets ShowLayerActionMenu create a fresh tray next time.
            if (actions != null)
            {
                actions.Dispose();
                actions = null;
            }
        }

        /// <summary>
        /// Only one floating actions tray exists at a time. A second call while it is shown does
        /// nothing.
        /// </summary>
        private void ShowLayerActionMenu()
        {
            if (actions != null)
                return;

            IAdornerLayerProvider provider = Providers.Extenders.GetProvidedStuff<IAdornerLayerProvider>(this);
            if (provider != null)
            {
                actions = new SilverpartActions();
                actions.SilverPart = this;
                actions.HorizontalAlignment = HorizontalAlignment.Right;

                // When collapsed, the tray is pushed 23 pixels below the bottom edge so it hangs
                // under the short header bar. Otherwise it overlaps the border by 1 pixel.
                if (IsCollapsed)
                {
                    actions.Margin = new Thickness(0, 0, 0, -23);
                }
                else
                {
                    actions.Margin = new Thickness(0, 0, 0, -1);
                }
                actions.VerticalAlignment = this.IsHeaderVisible && !IsCollapsed ? VerticalAlignment.Top : VerticalAlignment.Bottom;

                IAdornerLayer adornerLayer = provider.GetAdornerLayer(SILVERPART_MENU_LAYER);
                if (adornerLayer != null)
                {
                    // The tray is anchored to the border when the template provides one, otherwise
                    // to the part itself. HideLayerActionMenu removes it using the same anchor.
                    adornerLayer.EnsureAdorner(silverPartBorder ?? (UIElement)this, actions, 1, 0);
                    // Root mouse tracking starts only once the tray is actually placed, so the
                    // tray can be hidden when the pointer leaves both it and the part.
                    AttachToVisualRootEvents();
                }
            }
        }

        private WeakEventListener<SilverPart, object, MouseEventArgs> rootMouseHandler;
        /// <summary>
        /// Any previous listener is detached before a new one is attached, so only one MouseMove
        /// handler is ever registered on the root visual.
        /// </summary>
        private void AttachToVisualRootEvents()
        {
            if (rootMouseHandler != null)
            {
                rootMouseHandler.Detach();
                rootMouseHandler = null;
            }
            // A weak listener keeps the root visual's MouseMove subscription from holding this
            // part alive.
            rootMouseHandler = new WeakEventListener<SilverPart, object, MouseEventArgs>(this);
            rootMouseHandler.OnEventAction = (instance, source, eventArgs) => instance.OnRootVisualMouseMove(source, eventArgs);
            rootMouseHandler.OnDetachAction = (weakEventListener) => Application.Current.RootVisual.MouseMove -= weakEventListener.OnEvent;
            Application.Current.RootVisual.MouseMove += rootMouseHandler.OnEvent;
        }

        private void DetachFromVisualRootEvents()
        {
            if (rootMouseHandler != null)
            {
                rootMouseHandler.Detach();
                rootMouseHandler = null;
            }
        }

        /// <summary>
        /// The pointer counts as inside if it is over either the floating tray or the part itself.
        /// A leave is raised only when it is outside both.
        /// </summary>
        private void OnRootVisualMouseMove(object sender, MouseEventArgs e)
        {

            GlobalPoint position = new GlobalPoint(e);
            bool isInSilverPart = true;
            if (actions != null)
            {
                isInSilverPart = Extenders.IsInside(position, actions);
            }
            if (!isInSilverPart)
            {
                isInSilverPart = Extenders.IsInside(position, this);
            }
            if (!isInSilverPart)
            {
                OnSilverPartMouseLeave(sender, e);
            }
        }

        private void OnExpandHeaderButtonClick(object sender, RoutedEventArgs e)
        {
            this.IsCollapsed = false;
        }

        private void OnCollapseHeaderButtonClick(object sender, RoutedEventArgs e)
        {
            this.IsCollapsed = true;
        }

        private void OnHelpHeaderButtonClick(object sender, RoutedEventArgs e)
        {
            this.ShowHelp();
        }

        private void OnActionHeaderButtonClick(object sender, RoutedEventArgs e)
        {
            this.ShowActionsMenu(this.actionHeaderButton);
        }
        #endregion

        /// <summary>
        /// The collapsed height is the header height plus the root's top and bottom margins. For
        /// example, a normal title bar with margins of 4 and 4 gives 25 + 8 = 33. It is NaN until
        /// the template root exists.
        /// </summary>
        private double CollapsedHeight
        {
            get
            {
                if (this.silverPartRoot == null)
                    return Double.NaN;
                else
                {
                    double retval = silverPartRoot.Margin.Bottom + silverPartRoot.Margin.Top;
                 if (SmallTitle)
                    retval += 20;
                else
                    retval += 25;

                 return retval;
                }
            }
        }

        /// <summary>
        /// Gets the desired element height (based on its Min/Max Height and its Collapsed state)
        /// </summary>
        [PropertyHidden]
        public override double RequestedHeight
        {
            // While collapsed, the requested, maximum and minimum heights all equal the collapsed
            // height, so the layout cannot stretch the part.
            get
            {
                if (this.IsCollapsed == true && this.silverPartRoot != null)
                {
                    return this.CollapsedHeight;
                }
                else return base.RequestedHeight;
            }
            set
            {
                base.RequestedHeight = value;
                if (designerRequestedHeight != Double.NaN)
                {
                    designerRequestedHeight = value;
                    this.OnPropertyChanged("DesignerRequestedHeight");
                }
            }
        }

        /// <summary>
        /// Gets the desired element maximum height based on its Max Height and its Collapsed state
        /// </summary>
        [PropertyHidden]
        public override double RequestedMaxHeight
        {
            get
            {
                if (this.IsCollapsed == true && this.silverPartRoot != null)
                {
                    return this.CollapsedHeight;
                }
                else return base.RequestedMaxHeight;
            }
            set
            {
                base.RequestedMaxHeight = value;
            }
        }

        /// <summary>
        /// Gets the desired element minimum height based on its Min Height and its Collapsed state
        /// </summary>
        [PropertyHidden]
        public override double RequestedMinHeight
        {
            get
            {
                if (this.IsCollapsed == true && this.silverPartRoot != null)
                {
                    return this.CollapsedHeight;
                }
                else return base.RequestedMinHeight;
            }
            set
            {
                base.RequestedMinHeight = value;
            }
        }
        #endregion

        /// <summary>
        /// The exception is shown through the dispatcher, so this may be called from a background
        /// thread.
        /// </summary>
        protected void HandleException(Exception ex)
        {
            TorveNor.SL.SilverDispatcher.BeginInvoke<Exception>(this, OnPartException, ex);
        }
        protected virtual void SetIsBusy(bool value)
        {
            TorveNor.SL.SilverDispatcher.BeginInvoke(this, delegate { this.IsBusy = value; });
        }

        protected virtual void OnPartException(Exception ex)
        {
            SilverErrorPopup.ShowExeption(ex);
        }

        protected virtual void SubscribeToNotificationBusEvents()
        {
        }
#endregion

        public UIElement ActionsMenuAnchor
        {
            get { return this.actionHeaderButton; }
        }
        /// <summary>
        /// Disposing runs the full Close path, including raising Closed.
        /// </summary>
        protected override void UIDispose(bool disposing)
        {
            if (disposing)
                this.Close();
        }

        [PropertyHidden]
        public PageContext Context
        {
            get { return this.context; }
        }

        [PropertyHidden]
        public bool HasActions
        {
            // Always false in design mode. Otherwise it builds the item list through
            // GetActionsMenuItems on every read.
            get
            {
                if (IsInDesignMode)
                    return false;
                return GetActionsMenuItems().Length > 0;
            }
        }

        [PropertyHidden]
        public bool HasHelp
        {
            get { return false; }
        }

        [PropertyHidden]
        public bool DelayedInitialization { get; set; }

        protected string PageId
        {
            // A null result means there is no context yet. An empty string means there is a
            // context without a page id.
            get { return this.context == null ? null : this.context.PageId ?? string.Empty; }
        }

        protected string FolderId
        {
            // A null result means there is no context yet. An empty string means there is a
            // context without a folder id.
            get { return this.context == null ? null : this.context.FolderId ?? string.Empty; }
        }

        protected TorveNor.ServiceLayer.Utilities.AbstractUserContext UserContext
        {
            get { return this.context == null ? null : this.context.UserContext; }
        }
    }
}
