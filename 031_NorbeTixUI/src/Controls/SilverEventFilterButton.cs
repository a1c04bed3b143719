namespace NorbeTix.UI.Controls {
    using System.Windows;
    using System;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Button with expanded panel below (when VisibleContent is shown)
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplatePart(Name = "Button", Type = typeof(ButtonBase))]
    public class SilverEventFilterButton : SilverDropDown {

        /// <summary>
        /// The events enabled property.
        /// </summary>
        public static readonly DependencyProperty EventsEnabledProperty = DependencyProperty.Register("EventsEnabled", typeof(bool), typeof(SilverEventFilterButton), new PropertyMetadata(true, OnEventsEnabledChanged));

        /// <summary>
        /// The dialog content property.
        /// </summary>
        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register("DialogContent", typeof(ContentControl), typeof(SilverEventFilterButton), null);

        private FrameworkElement selectorElement;

        /// <summary>
        /// Initializes a new instance of the <see cref="SilverEventFilterButton"/> class.
        /// </summary>
        public SilverEventFilterButton() {
            // it is better to call it explicitely
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this, "SilverEventFilterButton");
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate() {
            // Handlers are moved from the previous Selector part to the new one each time the
            // template is applied, so one click never toggles twice.
            base.OnApplyTemplate();

            if (selectorElement != null) {
                selectorElement.MouseLeftButtonUp -= OnMouseLeftButtonDown;
            }

            // The "Selector" part doubles as RootElement for the base drop-down; a template
            // without it gives a null root.
            selectorElement = this.GetTemplateChild("Selector") as FrameworkElement;

            if (selectorElement != null) {
                // Mouse-up is attached to a handler named for mouse-down; the toggle happens when
                // the button is released.
                selectorElement.MouseLeftButtonUp += OnMouseLeftButtonDown;
            }

            lastVisualState = String.Empty;
            RefreshVisualState();
        }

        /// <summary>
        /// Applies the logic.
        /// </summary>
        protected virtual void ApplyLogic() {
            // The dialog content gets this control's current DataContext on every open, so filter
            // content follows whatever the button is bound to at that moment.
            if (DialogContent != null) {
                DialogContent.DataContext = DataContext;
                DialogContent.Focus();
            }
        }

        /// <summary>
        /// Gets the content element.
        /// </summary>
        /// <value>
        /// The content element.
        /// </value>
        protected override FrameworkElement ContentElement {
            get {
                return DialogContent;
            }
        }

        /// <summary>
        /// Gets the root element.
        /// </summary>
        /// <value>The root element.</value>
        protected override FrameworkElement RootElement {
            get {
                return selectorElement;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [events enabled].
        /// </summary>
        /// <value><c>true</c> if [events enabled]; otherwise, <c>false</c>.</value>
        public bool EventsEnabled {
            get {
                return (bool)GetValue(EventsEnabledProperty);
            }
            set {
                SetValue(EventsEnabledProperty, value);
            }
        }

        private static void OnEventsEnabledChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            var button = o as SilverEventFilterButton;
            if (button != null) {
                button.RefreshVisualState();
            }
        }

        /// <summary>
        /// Gets or sets the dialog content.
        /// </summary>
        /// <value>The dialog content.</value>
        public ContentControl DialogContent {
            get {
                return (ContentControl)GetValue(DialogContentProperty);
            }
            set {
                SetValue(DialogContentProperty, value);
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // shown is drop-down state kept by the base class; ApplyLogic runs only on opening,
            // never on closing.
            if (!shown) {
                ApplyLogic();
                OpenDropDown();
            }
            else {
                CloseDropDown();
            }
        }

        /// <summary>
        /// Only "Normal" and "Disabled" are produced, and matching the CommonStates group declared
        /// on the class.
        /// </summary>
        private void RefreshVisualState() {
            string state = "Normal";

            if (!EventsEnabled)
                state = "Disabled";

            // lastVisualState starts empty, so the first refresh always enters a state; after
            // that, repeated values cause no transition.
            if (lastVisualState != state) {
                VisualStateManager.GoToState(this, lastVisualState = state, true);
            }
        }

        private string lastVisualState = String.Empty;
    }
}
