/*
 * A content control with a templated header that can be minimized, restored and closed. Template
 * buttons, and a toggle part named Collapser, set IsMinimized. Its change callback switches the
 * visual state between Minimized and Normal and, when CanMinimize is true, collapses the
 * template's content row to zero height. OnApplyTemplate rewires those parts each time a template
 * is applied and replays the current state onto them. Title, IsMinimized and CanClose also raise
 * PropertyChanged for INotifyPropertyChanged listeners.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Provides a collapsible and optionally removable decorator with a header and content.
    /// </summary>
    [TemplatePart(Name = TemplateMinimizeButton, Type = typeof(ButtonBase))]
    [TemplatePart(Name = TemplateRestoreButton, Type = typeof(ButtonBase))]
    [TemplatePart(Name = TemplateTitleText, Type = typeof(TextBlock))]
    [TemplatePart(Name = TemplateContentRow, Type = typeof(RowDefinition))]
    [TemplatePart(Name = TemplateSecondHeaderRow, Type = typeof(RowDefinition))]
    [TemplatePart(Name = TemplateShadow, Type = typeof(Effect))]
    [TemplatePart(Name = TemplateCloseButton, Type = typeof(ButtonBase))]
    public class SilverDecorator : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Part and state names that the control template must use; a missing part is tolerated
        /// because each lookup is null-checked before use.
        /// </summary>
        private const string TemplateMinimizeButton = "PART_MinimizeButton";
        private const string TemplateRestoreButton = "PART_RestoreButton";
        private const string TemplateTitleText = "PART_TitleText";
        private const string TemplateContentRow = "PART_ContentRow";
        private const string TemplateSecondHeaderRow = "PART_SecondHeaderRow";
        private const string TemplateShadow = "PART_Shadow";
        private const string TemplateCloseButton = "PART_CloseButton";
        private const string StateMinimized = "Minimized";
        private const string StateNormal = "Normal";

        #region Title Dependency Property

        /// <summary>
        /// Shows "{No Title}" until a title is assigned.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
            typeof(string), typeof(SilverDecorator), new PropertyMetadata("{No Title}", OnTitleChanged));

        /// <summary>
        /// Gets or sets the string which is displayed in the header
        /// </summary>
        [TorveNor.Design.Properties.PropertyClassification(0, "Caption", new string[] { "UI" })]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            // PropertyChanged fires only through this setter; a value set directly on
            // TitleProperty, for example by a binding or a style, changes the title without
            // raising it.
            set { SetValue(TitleProperty, value); this.OnPropertyChanged("Title"); }
        }

        private static void OnTitleChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverDecorator me = d as SilverDecorator;
        }

        #endregion

        #region IsMinimized Dependency Property

        public static readonly DependencyProperty IsMinimizedProperty =
            DependencyProperty.Register("IsMinimized", typeof(bool), typeof(SilverDecorator),
                new PropertyMetadata(false, OnIsMinimizedChanged));

        public bool IsMinimized
        {
            get { return (bool)GetValue(IsMinimizedProperty); }
            set { SetValue(IsMinimizedProperty, value); }
        }

        /// <summary>
        /// Ignores objects that are not a SilverDecorator, then applies the visual state, resizes
        /// the content row and notifies listeners, in that order.
        /// </summary>
        private static void OnIsMinimizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverDecorator me = d as SilverDecorator;
            if (me == null)
                return;
            me.ChangeVisualState();
            me.UpdateDecoratorLayout();
            me.OnPropertyChanged("IsMinimized");
        }

        #endregion

        #region CanMinimized Dependency Property

        /// <summary>
        /// Has no change callback, so changing CanMinimize alone does not resize the content row;
        /// it takes effect at the next IsMinimized change or template application.
        /// </summary>
        public static readonly DependencyProperty CanMinimizedProperty =
            DependencyProperty.Register("CanMinimize", typeof(bool), typeof(SilverDecorator),
                new PropertyMetadata(false));

        public bool CanMinimize
        {
            get { return (bool)GetValue(CanMinimizedProperty); }
            set { SetValue(CanMinimizedProperty, value); }
        }

        #endregion

        #region ShowButtons Dependency Property

        public static readonly DependencyProperty ShowButtonsProperty =
            DependencyProperty.Register("ShowButtons", typeof(bool), typeof(SilverDecorator),
                new PropertyMetadata(true));

        public bool ShowButtons
        {
            get { return (bool)GetValue(ShowButtonsProperty); }
            set { SetValue(ShowButtonsProperty, value); }
        }

        #endregion

        #region CanClose Property

        /// <summary>
        /// A plain field rather than a dependency property, so it cannot be the target of a
        /// binding; changes are announced only through PropertyChanged.
        /// </summary>
        private bool canClose;

        public bool CanClose
        {
            get { return canClose; }
            set
            {
                canClose = value; OnPropertyChanged("CanClose");
            }
        }

        #endregion

        public SilverDecorator()
            : base()
        {
            // Hands the style choice to ThemeManager.SetStyleKey under the key "SilverDecorator".
            ThemeManager.SetStyleKey(this, "SilverDecorator");
        }

        /// <summary>
        /// The last state passed to VisualStateManager, kept so that GoToState runs only when the
        /// state actually changes.
        /// </summary>
        private string lastState;
        private ButtonBase closeButton;
        private ButtonBase minimizeButton;
        private ButtonBase restoreButton;
        private ToggleButton sectionCollapserButton;
        private RowDefinition contentRow;

        /// <summary>
        /// For each part, handlers are removed from the previous template's part before the new one
        /// is fetched, so re-templating neither leaves old parts wired nor subscribes twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Minimize Button
            if (this.minimizeButton != null)
                this.minimizeButton.Click -= OnMinimizeButtonClick;
            this.minimizeButton = this.GetTemplateChild(TemplateMinimizeButton) as Button;
            if (this.minimizeButton != null)
                this.minimizeButton.Click += OnMinimizeButtonClick;

            // Restore Button
            if (this.restoreButton != null)
                this.restoreButton.Click -= OnRestoreButtonClick;
            this.restoreButton = this.GetTemplateChild(TemplateRestoreButton) as Button;
            if (this.restoreButton != null)
                this.restoreButton.Click += OnRestoreButtonClick;

            // Close Button
            if (this.closeButton != null)
                this.closeButton.Click -= OnCloseButtonClick;
            this.closeButton = this.GetTemplateChild(TemplateCloseButton) as Button;
            if (this.closeButton != null)
                this.closeButton.Click += OnCloseButtonClick;

            // Section Collapser Button
            if (this.sectionCollapserButton != null)
            {
                this.sectionCollapserButton.Checked -= OnSectionCollapserButton;
                this.sectionCollapserButton.Unchecked -= OnSectionCollapserButton;
            }
            sectionCollapserButton = this.GetTemplateChild("Collapser") as ToggleButton;
            if (this.sectionCollapserButton != null)
            {
                this.sectionCollapserButton.Checked += OnSectionCollapserButton;
                this.sectionCollapserButton.Unchecked += OnSectionCollapserButton;
            }

            // Content Row
            contentRow = this.GetTemplateChild(TemplateContentRow) as RowDefinition;

            // Apply the current state to the new template parts.
            lastState = null;
            // With lastState cleared, the current state is always sent to the new template, even
            // if it matches the previous one; the content row height is then reset to match
            // IsMinimized.
            ChangeVisualState();
            UpdateDecoratorLayout();
        }

        #region event - Closed

        /// <summary>
        /// Raised after the close button has collapsed the control.
        /// </summary>
        public event EventHandler Closed;


        #endregion

        #region Event Handlers

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            this.IsMinimized = true;
        }

        private void OnRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            this.IsMinimized = false;
        }

        /// <summary>
        /// Hides the control by collapsing it before raising Closed; the control is not removed
        /// from its parent here.
        /// </summary>
        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            if (null != Closed) Closed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Checked means expanded: checked gives IsMinimized false, unchecked gives true, and an
        /// indeterminate (null) state gives false.
        /// </summary>
        private void OnSectionCollapserButton(object sender, RoutedEventArgs e)
        {
            bool? isChecked = sectionCollapserButton.IsChecked;
            this.IsMinimized = !isChecked.GetValueOrDefault() && isChecked != null;
        }

        #endregion

        /// <summary>
        /// Does nothing without a content row or when CanMinimize is false. Otherwise the row is 0
        /// pixels when minimized and one star, sharing the leftover space, when normal.
        /// </summary>
        private void UpdateDecoratorLayout()
        {
            if (contentRow == null)
                return;
            if (!CanMinimize)
                return;

            contentRow.Height = IsMinimized ? new GridLength(0, System.Windows.GridUnitType.Pixel) : new GridLength(1, System.Windows.GridUnitType.Star);
        }

        private void ChangeVisualState()
        {
            String visualState = IsMinimized ? StateMinimized : StateNormal;
            if (visualState != lastState)
            {
                lastState = visualState;
                // The true argument asks for the state's transitions to play.
                VisualStateManager.GoToState(this, lastState, true);
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
