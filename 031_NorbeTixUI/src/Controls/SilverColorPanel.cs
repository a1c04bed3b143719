/*
 * Provides a color editor. Its current Color comes from four sliders (alpha, red, green, blue), a
 * fixed grid of palette buttons and a grid of recently picked colors. OnApplyTemplate looks up the
 * template parts, rewires the slider handlers, builds the palette buttons and loads the sliders
 * from DesignerColor. Moving a slider rebuilds Color, and the Color property callback then updates
 * DesignerColor, the preview brush, the text box and which palette button is checked. Checking a
 * palette or recent button copies its color into the sliders and records it as recent.
 * ignoreColorChanges is raised around the code's own slider and IsChecked writes so that
 * AddToRecent returns early during them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{


    [TemplatePart(Name = "textBoxColor", Type = typeof(TextBox))]
    [TemplatePart(Name = "RecentColors", Type = typeof(Grid))]
    [TemplatePart(Name = "brushPreview", Type = typeof(BrushPreview))]
    [TemplatePart(Name = "blueSlider", Type = typeof(Slider))]
    [TemplatePart(Name = "greenSlider", Type = typeof(Slider))]
    [TemplatePart(Name = "opacitySlider", Type = typeof(Slider))]
    [TemplatePart(Name = "PalleteColorsGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "redSlider", Type = typeof(Slider))]
    public class SilverColorPanel : ContentControl
    {
        public static readonly DependencyProperty ShowColorsPalleteProperty = DependencyProperty.Register("ShowColorsPallete", typeof(Boolean), typeof(SilverColorPanel), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowCustomColorsProperty = DependencyProperty.Register("ShowCustomColors", typeof(Boolean), typeof(SilverColorPanel), new PropertyMetadata(true));
        /// <summary>
        /// When false, AddToRecent returns at once, so picked colors are neither remembered nor
        /// given buttons in the recent grid.
        /// </summary>
        public static readonly DependencyProperty ShowRecentColorsProperty = DependencyProperty.Register("ShowRecentColors", typeof(Boolean), typeof(SilverColorPanel), new PropertyMetadata(true, OnShowRecentColorsChanged));
        /// <summary>
        /// Defaults to Transparent. Every change, whether from the sliders or from outside, reaches
        /// OnCurrentColorChanged through OnColorChanged; a dependency property callback runs only
        /// when the new value differs from the old one.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(SilverColorPanel), new PropertyMetadata(Colors.Transparent, OnColorChanged));
        /// <summary>
        /// Colors that already have a button in the recent grid, in the order they were added.
        /// AddToRecent uses this list for its duplicate check and its cap of 24.
        /// </summary>
        List<Color> recentColors = new List<Color>();
        /// <summary>
        /// Palette buttons created by InitializeColorsTable. OnCurrentColorChanged walks this list
        /// to check the button whose background equals the current color. Recent-color buttons are
        /// not added here.
        /// </summary>
        List<RadioButton> colorButtonsList = new List<RadioButton>();
        /// <summary>
        /// While true, AddToRecent returns early. It is set around slider writes and IsChecked
        /// updates made by the control itself.
        /// </summary>
        bool ignoreColorChanges = false;
        BrushPreview brushPreview;
        Slider opacitySlider;
        Slider redSlider;
        Slider greenSlider;
        Slider blueSlider;
        TextBox textBoxColor;
        Grid recentColorsGrid;
        Grid palleteColorsGrid;
        /// <summary>
        /// Backing field for DesignerColor. InitializeDesignerColor reads it to seed the sliders,
        /// and OnCurrentColorChanged overwrites it on every Color change.
        /// </summary>
        NorbeTix.UI.Utilities.DesignerColor designerColor;
        /// <summary>
        /// 72 entries, which InitializeColorsTable lays out as six rows of 12: the first row on its
        /// own, then a 5-pixel gap, then the other five rows.
        /// </summary>
        string[] palleteColors = new string[]
            {
                /*First Row*/
                "#FFFFFFFF","#FF000000","#FFC00000","#FFFF0000",
                "#FFFFC000","#FFFFFF00","#FF92D050","#FF00B050",
                "#FF00B0F0","#FF0070C0","#FF002060","#FF7030A0",
                /*Second Row*/
                "#EBEBEB","#242424","#FFBFBF","#FFCCCC",
                "#FFF2CC","#FFFFCC","#E9F6DC","#BCFFDB",
                "#C9F1FF","#BFE4FF","#D6E3FF","#E3D1F1",
                /*Third Row*/
                "#D6D6D6","#3D3D3D","#FF8080","#FF9999",
                "#FFE699","#FFFF99","#D3ECB9","#79FFB6",
                "#93E2FF","#80CAFF","#98BAFF","#C7A2E3",
                /*Fourth Row*/
                "#C2C2C2","#525252","#FF4040","#FF6666",
                "#FFD966","#FFFF66","#BEE396","#37FF92",
                "#5DD4FF","#40AFFF","#3075FF","#AB74D5",
                /*Fifth Row*/
                "#ADADAD","#6B6B6B","#900000","#BF0000",
                "#BF9000","#BFBF00","#6EAA2E","#00843C",
                "#0084B4","#005490","#0043C8","#542478",
                /*Last Row*/
                "#999999","#808080","#600000","#800000",
                "#806000","#808000","#49721E","#005828",
                "#005878","#003860","#002E89","#381850"
            };
        public SilverColorPanel()
        {
            ThemeManager.SetStyleKey(this, "SilverColorPanel");
            // Makes the control its own data context, so template bindings without an explicit
            // source resolve against this control's properties.
            this.DataContext = this;
        }

        public bool ShowColorsPallete
        {
            get { return (bool)GetValue(ShowColorsPalleteProperty); }
            set { SetValue(ShowColorsPalleteProperty, value); }
        }

        public bool ShowCustomColors
        {
            get { return (bool)GetValue(ShowCustomColorsProperty); }
            set { SetValue(ShowCustomColorsProperty, value); }
        }
        public bool ShowRecentColors
        {
            get { return (bool)GetValue(ShowRecentColorsProperty); }
            set { SetValue(ShowRecentColorsProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// This is a plain CLR property, not a dependency property. Setting it raises no change
        /// notification and does not move the sliders until InitializeDesignerColor runs on the
        /// next OnApplyTemplate.
        /// </summary>
        public DesignerColor DesignerColor
        {
            get { return designerColor;  }
            set { designerColor = value; }
        }
        /// <summary>
        /// When overriden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element displays in an application.
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBoxColor = GetTemplateChild("textBoxColor") as TextBox;
            recentColorsGrid = GetTemplateChild("RecentColors") as Grid;
            palleteColorsGrid = GetTemplateChild("PalleteColorsGrid") as Grid;
            brushPreview = GetTemplateChild("brushPreview") as BrushPreview;
            // Each slider handler is removed from the previous template's slider before the new
            // one is looked up. Without this, a slider from an old template would still drive
            // Color after the template is re-applied.
            if (opacitySlider != null)
            {
                opacitySlider.ValueChanged -= OnSliderValueChanged;
            }
            opacitySlider = GetTemplateChild("opacitySlider") as Slider;
            if (opacitySlider != null)
            {
                opacitySlider.ValueChanged += OnSliderValueChanged;
            }

            if (redSlider != null)
            {
                redSlider.ValueChanged -= OnSliderValueChanged;
            }
            redSlider = GetTemplateChild("redSlider") as Slider;
            if (redSlider != null)
            {
                redSlider.ValueChanged += OnSliderValueChanged;
            }

            if (greenSlider != null)
            {
                greenSlider.ValueChanged -= OnSliderValueChanged;
            }
            greenSlider = GetTemplateChild("greenSlider") as Slider;
            if (greenSlider != null)
            {
                greenSlider.ValueChanged += OnSliderValueChanged;
            }

            if (blueSlider != null)
            {
                blueSlider.ValueChanged -= OnSliderValueChanged;
            }
            blueSlider = GetTemplateChild("blueSlider") as Slider;
            if (blueSlider != null)
            {
                blueSlider.ValueChanged += OnSliderValueChanged;
            }
            // The palette buttons are built before the sliders are seeded. The Color produced by
            // InitializeDesignerColor can therefore already check a matching palette button.
            InitializeColorsTable();
            InitializeDesignerColor();
        }
        static void OnShowRecentColorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SilverColorPanel silverColorPanel = obj as SilverColorPanel;
            if (silverColorPanel != null)
            {
                silverColorPanel.ShowRecentColors = (bool)e.NewValue;
            }
        }

        static void OnColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SilverColorPanel silverColorPanel = obj as SilverColorPanel;
            if (silverColorPanel != null)
            {
                // Forwards the new value to the instance so that it updates its preview, text and
                // palette selection.
                silverColorPanel.OnCurrentColorChanged((Color)e.NewValue);
            }
        }

        /// <summary>
        /// Called when the value of one of the color sliders changes.
        /// Calculates current Color.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            // Every slider change rebuilds the whole color from all four sliders. Convert.ToByte
            // rounds to the nearest integer, so a red slider at 127.6 gives R = 128. Assigning
            // Color runs OnColorChanged and, through it, OnCurrentColorChanged.
            Color = new Color
            {
                A = Convert.ToByte(opacitySlider.Value),
                R = Convert.ToByte(redSlider.Value),
                G = Convert.ToByte(greenSlider.Value),
                B = Convert.ToByte(blueSlider.Value)
            };
        }

        void InitializeColorsTable()
        {
            if (palleteColorsGrid == null)
                return;
            //Initialize New Rows
            palleteColorsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(12) });
            //Initialize Radio Buttons
            int index = 0;
            RadioButton rb;
            for (; index < 12; index++)
            {
                rb = new RadioButton();
                ThemeManager.SetStyleKey(rb, "PalleteColorRadioButton");
                rb.Background = new SolidColorBrush(ColorUtilities.GetColorFromString(palleteColors[index]));
                rb.SetValue(Grid.ColumnProperty, index);
                rb.SetValue(Grid.RowProperty, palleteColorsGrid.RowDefinitions.Count - 1);
                // Checking a button runs OnButtonColorSelected, which feeds the button's color
                // into the sliders.
                rb.Checked += OnButtonColorSelected;
                palleteColorsGrid.Children.Add(rb);
                colorButtonsList.Add(rb);
            }

            //Initialize New Rows
            palleteColorsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });

            for (index = 12; index < palleteColors.Length; index++)
            {
                //Initialize New Rows
                if (index % 12 == 0)
                {
                    palleteColorsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(12) });
                }
                rb = new RadioButton();
                ThemeManager.SetStyleKey(rb, "PalleteColorRadioButton");
                rb.Background = new SolidColorBrush(ColorUtilities.GetColorFromString(palleteColors[index]));
                rb.SetValue(Grid.ColumnProperty, index % 12);
                rb.SetValue(Grid.RowProperty, palleteColorsGrid.RowDefinitions.Count - 1);
                rb.Checked += OnButtonColorSelected;
                palleteColorsGrid.Children.Add(rb);
                colorButtonsList.Add(rb);
            }
        }

        void InitializeDesignerColor()
        {
            // With no DesignerColor there is nothing to seed, and the sliders keep their template
            // values.
            if (DesignerColor == null) return;
            var brush = ColorUtilities.GetBrush(DesignerColor);
            // Only a solid brush maps to a single color; any other kind of brush leaves the
            // sliders as they are.
            if (brush is SolidColorBrush)
            {
                Color color = ((SolidColorBrush)brush).Color;

                // Each slider write raises ValueChanged, so Color is rebuilt after each of the
                // four writes and ends equal to this color. The flag keeps palette checks made
                // along the way out of the recent list.
                ignoreColorChanges = true;
                opacitySlider.Value = color.A;
                redSlider.Value = color.R;
                greenSlider.Value = color.G;
                blueSlider.Value = color.B;
                ignoreColorChanges = false;
            }
        }

        void OnCurrentColorChanged(Color color)
        {
            // Keeps DesignerColor in step with Color by converting it with ConvertToDesignerColor.
            this.DesignerColor = color.ConvertToDesignerColor();
            if (brushPreview != null)
                brushPreview.Brush = new SolidColorBrush(color);

            if (textBoxColor != null)
                textBoxColor.Text = String.Format("{0,3:g},{1,3:g},{2,3:g},{3,3:g}", color.A, color.R, color.G, color.B);

            // Checks the palette buttons whose background equals the color and unchecks the rest.
            // While the flag is set, the Checked event of a newly matching button reaches
            // AddToRecent but adds nothing.
            ignoreColorChanges = true;
            foreach (RadioButton rb in colorButtonsList)
            {
                Color c = ((SolidColorBrush)rb.Background).Color;
                rb.IsChecked = c == color;
            }
            ignoreColorChanges = false;
        }

        
        void OnButtonColorSelected(object sender, RoutedEventArgs args)
        {
            // The background is cast to a SolidColorBrush, which is what both palette and recent
            // buttons are given when they are created.
            RadioButton rb = (RadioButton)sender;

            Color color = ((SolidColorBrush)rb.Background).Color;
            // The color is recorded before the flag is raised. A user's click is therefore
            // remembered unless ignoreColorChanges was already set by the caller.
            AddToRecent(color);
            ignoreColorChanges = true;

            // Writing the sliders, rather than Color directly, lets OnSliderValueChanged rebuild
            // Color, so the sliders and Color stay in agreement.
            opacitySlider.Value = color.A;
            redSlider.Value = color.R;
            greenSlider.Value = color.G;
            blueSlider.Value = color.B;

            ignoreColorChanges = false;
        }

        void AddToRecent(Color newColor)
        {
            if (!ShowRecentColors)
                return;
            if (ignoreColorChanges) return;
            // Duplicates are skipped and at most 24 colors are kept; once the list is full, new
            // colors are not recorded. Clicking a recent button passes its own color back here,
            // where it counts as a duplicate.
            if (!recentColors.Contains(newColor) && recentColors.Count < 24)
            {
                // Fills row 0 and then row 1, 12 per row. With 12 colors already stored, the 13th
                // goes to row 1, column 0.
                int row = recentColors.Count < 12 ? 0 : 1;
                int col = recentColors.Count % 12;
                recentColors.Add(newColor);
                RadioButton rb = new RadioButton();
                ThemeManager.SetStyleKey(rb, "PalleteColorRadioButton");
                rb.Background = new SolidColorBrush(newColor);
                rb.SetValue(Grid.ColumnProperty, col);
                rb.SetValue(Grid.RowProperty, row);
                // Recent buttons share the palette's handler but are not added to
                // colorButtonsList, so OnCurrentColorChanged never checks or unchecks them.
                rb.Checked += OnButtonColorSelected;
                recentColorsGrid.Children.Add(rb);

            }
        }
    }
}
