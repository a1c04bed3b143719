/*
 * Keeps a formatting toolbar for rich text in step with a set of Element* dependency properties,
 * in both directions. When a host sets an Element* property, its static change callback finds the
 * toolbar and pushes the value into the matching combo box, check box, color picker or radio
 * button, mostly through SetValueNoCallback. When the user changes a control, its handler writes
 * the Element* property back and raises that property's own event, or PropertiesChanged when
 * nobody subscribed to it. The EditText, EditAlignment and EditBackground flags decide which
 * groups of controls and separators are shown.
 */
using System;
using C1.Silverlight.RichTextBox;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
namespace NorbeTix.UI.Controls.RichText
{
	public partial class RichToolbar : ContentControl
    {
        /// <summary>
        /// Fills both combo boxes, sets the starting selections and colors, and then applies the
        /// visibility flags, which are all true at this point.
        /// </summary>
        public RichToolbar()
        {
            InitializeComponent();

            // Index 0, "Default", stands for the regular font face and maps to a null
            // ElementFontFamily. UpdateElementFontFamily casts ItemsSource back to string[], so it
            // must stay a string array.
            cmbFontFamily.ItemsSource = new string[] { "Default", "Arial", "Arial Black", "Comic Sans MS", "Courier New", "Georgia", "Lucida Grande", "Times New Roman", "Trebuchet MS", "Verdana" };
            // UpdateElementFontSize casts ItemsSource to double[] and looks up sizes by exact
            // equality, so only these values can be selected from a property change.
            cmbFontSize.ItemsSource = new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
            // Written as the double 11.0 so it equals the boxed double item in the list; an int 11
            // would not match. It agrees with the 11.0 default of ElementFontSizeProperty.
            cmbFontSize.SelectedItem = 11.0;

            foregroundPicker.DesignerColor = DesignerColorUtilities.ConvertToDesignerColor(Colors.Black);
            backgroundPicker.DesignerColor = DesignerColorUtilities.ConvertToDesignerColor(Colors.Transparent);

            radAlignLeft.IsChecked = true;

            UpdateToolbarElementsVisibility();
        }

        #region Toolbar interaction properties

        /// <summary>
        /// Shows or hides the font family, size, bold, italic, underline and foreground controls.
        /// The layout is recomputed only when the value actually changes.
        /// </summary>
        public bool EditText
        {
            get
            {
                return editText;
            }
            set
            {
                if(editText != value)
                {
                    editText = value;
                    UpdateToolbarElementsVisibility();
                }
            }
        }

        /// <summary>
        /// Shows or hides the three alignment radio buttons, recomputing the layout only on a real
        /// change.
        /// </summary>
        public bool EditAlignment
        {
            get
            {
                return editAlignment;
            }
            set
            {
                if(editAlignment != value)
                {
                    editAlignment = value;
                    UpdateToolbarElementsVisibility();
                }
            }
        }

        /// <summary>
        /// Shows or hides the background color picker, recomputing the layout only on a real
        /// change.
        /// </summary>
        public bool EditBackground
        {
            get
            {
                return editBackground;
            }
            set
            {
                if(editBackground != value)
                {
                    editBackground = value;
                    UpdateToolbarElementsVisibility();
                }
            }
        }

        /// <summary>
        /// All three groups start enabled, so a new toolbar shows every control.
        /// </summary>
        private bool editText = true;
        private bool editAlignment = true;
        private bool editBackground = true;

        /// <summary>
        /// Each control group follows its flag directly. The two separators are chosen so that a
        /// separator appears only when a visible group comes before it.
        /// </summary>
        private void UpdateToolbarElementsVisibility()
        {
            cmbFontFamily.Visibility = EditText ? Visibility.Visible : Visibility.Collapsed;
            cmbFontSize.Visibility = EditText ? Visibility.Visible : Visibility.Collapsed;
            chkBold.Visibility = EditText ? Visibility.Visible : Visibility.Collapsed;
            chkItalic.Visibility = EditText ? Visibility.Visible : Visibility.Collapsed;
            chkUnderline.Visibility = EditText ? Visibility.Visible : Visibility.Collapsed;
            foregroundPicker.Visibility = EditText ? Visibility.Visible : Visibility.Collapsed;

            radAlignLeft.Visibility = EditAlignment ? Visibility.Visible : Visibility.Collapsed;
            radAlignCenter.Visibility = EditAlignment ? Visibility.Visible : Visibility.Collapsed;
            radAlignRight.Visibility = EditAlignment ? Visibility.Visible : Visibility.Collapsed;

            backgroundPicker.Visibility = EditBackground ? Visibility.Visible : Visibility.Collapsed;

            // With text shown, each separator follows its own group. With text hidden but
            // alignment shown, nothing precedes alignment, so its separator collapses. For
            // example, EditText false, EditAlignment true and EditBackground true gives alignment
            // collapsed and background visible. The last branch sets only backgroundSeparator.
            if(EditText)
            {
                alignmentSeparator.Visibility = EditAlignment ? Visibility.Visible : Visibility.Collapsed;
                backgroundSeparator.Visibility = EditBackground ? Visibility.Visible : Visibility.Collapsed;
            }
            else if(EditAlignment)
            {
                alignmentSeparator.Visibility = Visibility.Collapsed;
                backgroundSeparator.Visibility = EditBackground ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                backgroundSeparator.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Element (selected text) properties

        /// <summary>
        /// The defaults are null family, size 11.0, not bold, italic or underlined, null colors,
        /// and Left alignment. Each callback runs when the effective value of its property changes.
        /// </summary>
        public static readonly DependencyProperty ElementFontFamilyProperty =
            DependencyProperty.Register("ElementFontFamily", typeof(string), typeof(RichToolbar), new PropertyMetadata(null, OnFontFamilyNameChanged));
        public static readonly DependencyProperty ElementFontSizeProperty =
            DependencyProperty.Register("ElementFontSize", typeof(double), typeof(RichToolbar), new PropertyMetadata(11.0, OnFontSizeChanged));
        public static readonly DependencyProperty ElementIsBoldProperty =
            DependencyProperty.Register("ElementIsBold", typeof(bool), typeof(RichToolbar), new PropertyMetadata(false, OnIsBoldChanged));
        public static readonly DependencyProperty ElementIsItalicProperty =
            DependencyProperty.Register("ElementIsItalic", typeof(bool), typeof(RichToolbar), new PropertyMetadata(false, OnIsItalicChanged));
        public static readonly DependencyProperty ElementIsUnderlinedProperty =
            DependencyProperty.Register("ElementIsUnderlined", typeof(bool), typeof(RichToolbar), new PropertyMetadata(false, OnIsUndelinedChanged));
        public static readonly DependencyProperty ElementForegroundProperty =
            DependencyProperty.Register("ElementForeground", typeof(DesignerColor), typeof(RichToolbar), new PropertyMetadata(null, OnForegroundChanged));
        public static readonly DependencyProperty ElementBackgroundProperty =
            DependencyProperty.Register("ElementBackground", typeof(DesignerColor), typeof(RichToolbar), new PropertyMetadata(null, OnBackgroundChanged));
        public static readonly DependencyProperty ElementHorizontalAlignmentProperty =
            DependencyProperty.Register("ElementHorizontalAlignment", typeof(HorizontalAlignment), typeof(RichToolbar), new PropertyMetadata(HorizontalAlignment.Left, OnHorizontalAlignmentChanged));

        public string ElementFontFamily
        {
            get
            {
                return (string)this.GetValue(ElementFontFamilyProperty);
            }
            set
            {
                this.SetValue(ElementFontFamilyProperty, value);
            }
        }

        /// <summary>
        /// Ignores any object that is not a RichToolbar and forwards the new value to the instance
        /// method.
        /// </summary>
        private static void OnFontFamilyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichToolbar toolbar = d as RichToolbar;

            if(toolbar != null)
            {
                toolbar.UpdateElementFontFamily((string)e.NewValue);
            }
        }

        /// <summary>
        /// Starts from the current index and replaces it only when the name is found in the list.
        /// "Arial" gives index 1; a null, empty or unlisted name leaves the current selection as it
        /// was instead of selecting "Default". It returns at once when the combo's
        /// AreHandlersSuspended() reports true.
        /// </summary>
        private void UpdateElementFontFamily(string newValue)
        {
            if(cmbFontFamily.AreHandlersSuspended()) return;

            int index = cmbFontFamily.SelectedIndex;

            if(!string.IsNullOrEmpty(newValue))
            {
                int indexOfItemsSource = Array.IndexOf((string[])cmbFontFamily.ItemsSource, newValue);

                if(indexOfItemsSource > -1)
                    index = indexOfItemsSource;
            }

            // Writes the index through SetValueNoCallback instead of a plain SelectedIndex
            // assignment, which keeps this host-to-control path apart from
            // OnSelectionFontFamilyChanged.
            cmbFontFamily.SetValueNoCallback(SilverComboBox.SelectedIndexProperty, index);
        }

        /// <summary>
        /// Handles a user choice in the font-family combo. Index 0 ("Default") and -1 (no
        /// selection) both become null. The property is written before the event is raised, so
        /// listeners read the new value.
        /// </summary>
        protected virtual void OnSelectionFontFamilyChanged(object sender, SelectionChangedEventArgs e)
        {
            ElementFontFamily = cmbFontFamily.SelectedIndex > 0 // Cannot choose first item; it's the regular font face
                                    ? (string)cmbFontFamily.SelectedItem
                                    : null;

            OnElementFontFamilyChanged();
        }

        public double ElementFontSize
        {
            get
            {
                return (double)this.GetValue(ElementFontSizeProperty);
            }
            set
            {
                this.SetValue(ElementFontSizeProperty, value);
            }
        }

        private static void OnFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichToolbar toolbar = d as RichToolbar;

            if(toolbar != null)
            {
                toolbar.UpdateElementFontSize((double)e.NewValue);
            }
        }

        /// <summary>
        /// Works like the font-family update. A size of 0 or less, or one not in the list such as
        /// 13 or 10.5, keeps the current index; 14 selects index 5.
        /// </summary>
        private void UpdateElementFontSize(double newValue)
        {
            if(cmbFontSize.AreHandlersSuspended()) return;

            int index = cmbFontSize.SelectedIndex;

            if(newValue > 0)
            {
                int indexOfItemsSource = Array.IndexOf((double[])cmbFontSize.ItemsSource, newValue);

                if(indexOfItemsSource > -1)
                    index = indexOfItemsSource;
            }

            cmbFontSize.SetValueNoCallback(SilverComboBox.SelectedIndexProperty, index);
        }

        /// <summary>
        /// Stores the chosen size and then raises the size event, or PropertiesChanged as a
        /// fallback.
        /// </summary>
        protected virtual void OnSelectionFontSizeChanged(object sender, SelectionChangedEventArgs e)
        {
            ElementFontSize = (double)cmbFontSize.SelectedItem;
            OnElementFontSizeChanged();
        }

        public bool ElementIsBold
        {
            get
            {
                return (bool)this.GetValue(ElementIsBoldProperty);
            }
            set
            {
                this.SetValue(ElementIsBoldProperty, value);
            }
        }

        private static void OnIsBoldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichToolbar toolbar = d as RichToolbar;

            if(toolbar != null)
            {
                toolbar.UpdateElementIsBold((bool)e.NewValue);
            }
        }

        /// <summary>
        /// Pushes the bold state into the check box through SetValueNoCallback unless the check box
        /// reports its handlers suspended.
        /// </summary>
        private void UpdateElementIsBold(bool newValue)
        {
            if(chkBold.AreHandlersSuspended()) return;

            chkBold.SetValueNoCallback(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, newValue);
        }

        /// <summary>
        /// IsChecked is a nullable bool, so only true counts as bold; an indeterminate null becomes
        /// false.
        /// </summary>
        protected virtual void OnSelectionBoldChanged(object sender, RoutedEventArgs e)
        {
            ElementIsBold = chkBold.IsChecked == true;
            OnElementIsBoldChanged();
        }

        public bool ElementIsItalic
        {
            get
            {
                return (bool)this.GetValue(ElementIsItalicProperty);
            }
            set
            {
                this.SetValue(ElementIsItalicProperty, value);
            }
        }

        private static void OnIsItalicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichToolbar toolbar = d as RichToolbar;

            if(toolbar != null)
            {
                toolbar.UpdateElementIsItalic((bool)e.NewValue);
            }
        }

        /// <summary>
        /// Pushes the italic state into its check box in the same guarded way as bold.
        /// </summary>
        private void UpdateElementIsItalic(bool newValue)
        {
            if(chkItalic.AreHandlersSuspended()) return;

            chkItalic.SetValueNoCallback(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, newValue);
        }

        /// <summary>
        /// Only a checked state of true counts as italic; null becomes false.
        /// </summary>
        protected virtual void OnSelectionItalicChanged(object sender, RoutedEventArgs e)
        {
            ElementIsItalic = chkItalic.IsChecked == true;
            OnElementIsItalicChanged();
        }

        public bool ElementIsUnderlined
        {
            get
            {
                return (bool)this.GetValue(ElementIsUnderlinedProperty);
            }
            set
            {
                this.SetValue(ElementIsUnderlinedProperty, value);
            }
        }

        private static void OnIsUndelinedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichToolbar toolbar = d as RichToolbar;

            if(toolbar != null)
            {
                toolbar.UpdateElementIsUnderlined((bool)e.NewValue);
            }
        }

        /// <summary>
        /// Pushes the underline state into its check box in the same guarded way as bold.
        /// </summary>
        private void UpdateElementIsUnderlined(bool newValue)
        {
            if(chkUnderline.AreHandlersSuspended()) return;

            chkUnderline.SetValueNoCallback(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, newValue);
        }

        /// <summary>
        /// Only a checked state of true counts as underlined; null becomes false.
        /// </summary>
        protected virtual void OnSelectionUnderlineChanged(object sender, RoutedEventArgs e)
        {
            ElementIsUnderlined = chkUnderline.IsChecked == true;
            OnElementIsUnderlinedChanged();
        }

        public DesignerColor ElementForeground
        {
            get
            {
                return (DesignerColor)this.GetValue(ElementForegroundProperty);
            }
            set
            {
                this.SetValue(ElementForegroundProperty, value);
            }
        }

        private static void OnForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichToolbar toolbar = d as RichToolbar;

            if(toolbar != null)
            {
                toolbar.UpdateElementForeground((DesignerColor)e.NewValue);
            }
        }

        /// <summary>
        /// Copies the color into the foreground picker's DesignerColorProperty without a callback.
        /// A null value is passed through as it is.
        /// </summary>
        private void UpdateElementForeground(DesignerColor newValue)
        {
            if(foregroundPicker.AreHandlersSuspended()) return;

            foregroundPicker.SetValueNoCallback(SilverColorPicker.DesignerColorProperty, newValue);
        }

        /// <summary>
        /// Copies the picker's current color into ElementForeground and then notifies listeners.
        /// </summary>
        protected virtual void OnForegroundColorChanged(object sender, EventArgs e)
        {
            ElementForeground = foregroundPicker.DesignerColor;
            OnElementForegroundChanged();
        }

        public DesignerColor ElementBackground
        {
            get
            {
                return (DesignerColor)this.GetValue(ElementBackgroundProperty);
            }
            set
            {
                this.SetValue(ElementBackgroundProperty, value);
            }
        }

        private static void OnBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichToolbar toolbar = d as RichToolbar;

            if(toolbar != null)
            {
                toolbar.UpdateElementBackground((DesignerColor)e.NewValue);
            }
        }

        /// <summary>
        /// Applies the same guarded, no-callback write to the background picker.
        /// </summary>
        private void UpdateElementBackground(DesignerColor newValue)
        {
            if(backgroundPicker.AreHandlersSuspended()) return;

            backgroundPicker.SetValueNoCallback(SilverColorPicker.DesignerColorProperty, newValue);
        }

        /// <summary>
        /// Copies the background picker's color into ElementBackground and then notifies listeners.
        /// </summary>
        protected virtual void OnBackgroundColorChanged(object sender, EventArgs e)
        {
            ElementBackground = backgroundPicker.DesignerColor;
            OnElementBackgroundChanged();
        }

        public HorizontalAlignment ElementHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)this.GetValue(ElementHorizontalAlignmentProperty);
            }
            set
            {
                this.SetValue(ElementHorizontalAlignmentProperty, value);
            }
        }

        private static void OnHorizontalAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichToolbar toolbar = d as RichToolbar;

            if(toolbar != null)
            {
                toolbar.UpdateElementHorizontalAlignment((HorizontalAlignment)e.NewValue);
            }
        }

        /// <summary>
        /// Maps Center and Right to their radio buttons; every other value, including Left and
        /// Stretch, checks the left button. This path sets IsChecked directly and has no suspension
        /// guard.
        /// </summary>
        private void UpdateElementHorizontalAlignment(HorizontalAlignment newValue)
        {
            if(newValue == HorizontalAlignment.Center)
                radAlignCenter.IsChecked = true;
            else if(newValue == HorizontalAlignment.Right)
                radAlignRight.IsChecked = true;
            else
                radAlignLeft.IsChecked = true;
        }

        /// <summary>
        /// Checks Center first, then Right, and falls back to Left when neither is checked. The
        /// result therefore always has one of these three values.
        /// </summary>
        protected virtual void OnSelectedHorizontalAlignmentChanged(object sender, RoutedEventArgs e)
        {
            HorizontalAlignment value = HorizontalAlignment.Left;

            if(radAlignCenter.IsChecked == true)
                value = HorizontalAlignment.Center;
            else if(radAlignRight.IsChecked == true)
                value = HorizontalAlignment.Right;

            ElementHorizontalAlignment = value;
            OnElementHorizontalAlignmentChanged();
        }

        #endregion

        #region Element (selected text) events

        /// <summary>
        /// Each raiser below calls its own event when it has subscribers. Otherwise it calls
        /// PropertiesChanged, so a listener on both receives only the specific event.
        /// </summary>
        public event EventHandler ElementFontFamilyChanged;
        private void OnElementFontFamilyChanged()
        {
            if(ElementFontFamilyChanged != null)
                ElementFontFamilyChanged(this, EventArgs.Empty);
            else if(PropertiesChanged != null)
                PropertiesChanged(this, EventArgs.Empty);
        }

        public event EventHandler ElementFontSizeChanged;
        private void OnElementFontSizeChanged()
        {
            if(ElementFontSizeChanged != null)
                ElementFontSizeChanged(this, EventArgs.Empty);
            else if(PropertiesChanged != null)
                PropertiesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised from the bold check box handler.
        /// </summary>
        public event EventHandler ElementFontWeightChanged;
        private void OnElementIsBoldChanged()
        {
            if(ElementFontWeightChanged != null)
                ElementFontWeightChanged(this, EventArgs.Empty);
            else if(PropertiesChanged != null)
                PropertiesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised from the italic check box handler.
        /// </summary>
        public event EventHandler ElementFontStyleChanged;
        private void OnElementIsItalicChanged()
        {
            if(ElementFontStyleChanged != null)
                ElementFontStyleChanged(this, EventArgs.Empty);
            else if(PropertiesChanged != null)
                PropertiesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised from the underline check box handler.
        /// </summary>
        public event EventHandler ElementTextDecorationsChanged;
        private void OnElementIsUnderlinedChanged()
        {
            if(ElementTextDecorationsChanged != null)
                ElementTextDecorationsChanged(this, EventArgs.Empty);
            else if(PropertiesChanged != null)
                PropertiesChanged(this, EventArgs.Empty);
        }

        public event EventHandler ElementForegroundChanged;
        private void OnElementForegroundChanged()
        {
            if(ElementForegroundChanged != null)
                ElementForegroundChanged(this, EventArgs.Empty);
            else if(PropertiesChanged != null)
                PropertiesChanged(this, EventArgs.Empty);
        }

        public event EventHandler ElementBackgroundChanged;
        private void OnElementBackgroundChanged()
        {
            if(ElementBackgroundChanged != null)
                ElementBackgroundChanged(this, EventArgs.Empty);
            else if(PropertiesChanged != null)
                PropertiesChanged(this, EventArgs.Empty);
        }

        public event EventHandler ElementHorizontalAlignmentChanged;
        private void OnElementHorizontalAlignmentChanged()
        {
            if(ElementHorizontalAlignmentChanged != null)
                ElementHorizontalAlignmentChanged(this, EventArgs.Empty);
            else if(PropertiesChanged != null)
                PropertiesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Catch-all notification, used only for changes whose own event has no subscribers.
        /// </summary>
        public event EventHandler PropertiesChanged;

        #endregion
    }
}
