/*
 * A templated dialog that lists the current theme's gradient brushes in a ListBox and reports the
 * user's choice through DialogClosed. OnApplyTemplate wires the OK and Cancel buttons and fills
 * the list. OK stores the selected brush in SelectedBrush, and both buttons set DialogResult
 * before raising DialogClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = "CancelButton", Type = typeof(Button))]
    [TemplatePart(Name = "OKButton", Type = typeof(Button))]
    public class SilverGradientDialog : ContentControl
    {
        private Button okButton;
        private Button cancelButton;
        private ListBox gradients;
        public event RoutedEventHandler DialogClosed;
        
        public SilverGradientDialog()
        {
            Themes.ThemeManager.SetStyleKey(this, "SilverGradientDialog");
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are taken off the previously found buttons before the parts are looked up
            // again, so re-applying the template does not leave stale buttons still wired to this
            // dialog.
            if (okButton != null)
            {
                okButton.Click -= OnOkButtonClick;
            }
            okButton = GetTemplateChild("OKButton") as Button;
            if (okButton != null)
            {
                okButton.Click += OnOkButtonClick;
            }

            if (cancelButton != null)
            {
                cancelButton.Click -= OnCancelButtonClick;
            }
            cancelButton = GetTemplateChild("CancelButton") as Button;
            if (cancelButton != null)
            {
                cancelButton.Click += OnCancelButtonClick;
            }                                                

            // The list is found by the name "gradients" and filled from the theme that is current
            // when the template is applied.
            gradients = GetTemplateChild("gradients") as ListBox;
            if (gradients != null)
            {
                gradients.ItemsSource = ThemeDefinition.GetThemeGradientsBrushes(ThemeManager.Instance.CurrentTheme);
            }
        }

        public Brush SelectedBrush { get; set; }
        public bool? DialogResult { get; private set; }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {            
            // The brush is taken from the selected pair's second element, or is null when nothing is selected.
            var pair = gradients != null ? gradients.SelectedItem as Tuple<string, Brush> : null;
            SelectedBrush = pair != null ? pair.Item2 : null;
            // SelectedBrush is stored even with no subscriber, but DialogResult is set only when a
            // DialogClosed handler exists, so without one it keeps its earlier value.
            if (DialogClosed != null)
            {
                DialogResult = true;
                DialogClosed(this, new RoutedEventArgs());
            }
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {  
            if (DialogClosed != null)
            {
                DialogResult = false;
                DialogClosed(this, new RoutedEventArgs());
            }
        }
    }
}
