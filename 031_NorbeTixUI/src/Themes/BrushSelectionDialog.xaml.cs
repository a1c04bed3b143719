/*
 * Modal picker for choosing a theme color or gradient for a brush. It opens on the tab that
 * matches the brush's current kind, with its current resource preselected. The preselection index
 * is computed in Show, but the list boxes may not have loaded yet, so the index is applied either
 * right away or by a one-time Loaded handler. OK writes the chosen name into the brush object
 * passed in and sets DialogResult true, and the caller reads the result when the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using NorbeTix.UI.Utilities;
using NorbeTix.UI.Controls;
using TorveNor.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Themes
{
    public partial class BrushSelectionDialog : SilverChildWindow, IPersistPopupSize
    {
        private SilverThemeBrush themeBrush;
        private ThemeEditorContext editorContext;
        /// <summary>
        /// Index to select when the list is shown; -1, set at the start of Show, leaves the ListBox
        /// with no selection.
        /// </summary>
        private int selectedColorIndex;
        private int selectedGradientIndex;
        /// <summary>
        /// Set once the matching list has raised Loaded; tells Show whether it can apply the
        /// selection itself or must leave it to the Loaded handler.
        /// </summary>
        private bool colorListLoaded;
        private bool gradientListLoaded;

        public BrushSelectionDialog(SilverThemeBrush themeBrush, ThemeEditorContext editorContext)
        {
            this.themeBrush = themeBrush;
            this.editorContext = editorContext;

            DefaultWindowSize = new Size(500.0, 450.0);
            InitializeComponent();

            colorsPanel.ColorList.Loaded += OnColorListLoaded;
            gradientsPanel.GradientList.Loaded += OnGradientListLoaded;
        }

        public override void Show()
        {
            selectedColorIndex = selectedGradientIndex = -1;
            if (themeBrush.Color != null)
            {
                colorsTabItem.IsSelected = true;
                selectedColorIndex = editorContext.IndexOfThemeColor(themeBrush.Color);
                if (colorListLoaded)
                {
                    colorsPanel.ColorList.SelectedIndex = selectedColorIndex;
                    colorsPanel.ColorList.ScrollIntoView(colorsPanel.ColorList.SelectedItem);
                }
            }
            else if (themeBrush.Gradient != null)
            {
                gradientsTabItem.IsSelected = true;
                selectedGradientIndex = editorContext.IndexOfThemeGradient(themeBrush.Gradient);
                if (gradientListLoaded)
                {
                    gradientsPanel.GradientList.SelectedIndex = selectedGradientIndex;
                    gradientsPanel.GradientList.ScrollIntoView(gradientsPanel.GradientList.SelectedItem);
                }
            }
            base.Show();
        }

        public ThemeEditorContext EditorContext
        {
            get
            {
                return editorContext;
            }
        }

        public SilverThemeBrush ThemeBrush
        {
            get
            {
                return themeBrush;
            }
            set
            {
                themeBrush = value;
            }
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            if (colorsTabItem.IsSelected)
            {
                ThemeColor color = (ThemeColor)colorsPanel.ColorList.SelectedItem;
                // With nothing selected on the active tab, OK returns without setting
                // DialogResult, so the dialog stays open.
                if (color == null) return;

                // Exactly one of Color and Gradient is left non-null, matching the tab the choice
                // came from.
                themeBrush.Color = color.Name;
                themeBrush.Gradient = null;
            }
            else if (gradientsTabItem.IsSelected) 
            {
                ThemeGradient gradient = (ThemeGradient)gradientsPanel.GradientList.SelectedItem;
                if (gradient == null) return;

                themeBrush.Color = null;
                themeBrush.Gradient = gradient.Name;
            }
            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnGradientListLoaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself so that it runs only once.
            gradientsPanel.GradientList.Loaded -= OnGradientListLoaded;

            gradientListLoaded = true;
            gradientsPanel.GradientList.SelectedIndex = selectedGradientIndex;
            gradientsPanel.GradientList.ScrollIntoView(gradientsPanel.GradientList.SelectedItem);
        }

        private void OnColorListLoaded(object sender, RoutedEventArgs e)
        {
            colorsPanel.ColorList.Loaded -= OnColorListLoaded;

            colorListLoaded = true;
            colorsPanel.ColorList.SelectedIndex = selectedColorIndex;
            colorsPanel.ColorList.ScrollIntoView(colorsPanel.ColorList.SelectedItem);
        }

        public string WindowId
        {
            // Fixed id returned for the IPersistPopupSize interface.
            get { return "BrushSelectionDialog"; }
        }
    }
}
