/*
 * Edits a linear gradient through a templated control. Until the template is applied, a starting
 * DesignerColor (white to black, pointing south) holds the state. OnApplyTemplate takes a
 * SilverGradientViewModel from LayoutRoot's DataContext, wires the buttons, list box and eight
 * direction radio buttons, and then seeds the view model from the starting colour. After that,
 * reads of DesignerColor come from the model, and direction changes are written into the model. A
 * DesignerColor or ShowCopyButton value set before the template is applied is kept and applied
 * when OnApplyTemplate runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Controls
{
    public class SilverGradientPanel : ContentControl
    {
        /// <summary>
        /// This starting colour seeds the view model. DesignerColor returns it while no model
        /// exists, and direction changes are stored here in that state.
        /// </summary>
        private DesignerColor initialdesignerColor;
        /// <summary>
        /// This is assigned only in OnApplyTemplate, from LayoutRoot's DataContext, so it is null
        /// until the template has been applied.
        /// </summary>
        private SilverGradientViewModel gradientViewModel;

        private Grid layoutRoot;
        private ButtonBase btnAddGradientStop;
        private ButtonBase btnCopyFrom;
        private BrushPreview gradientPreview;
        private ListBox gradientModelListBox;
        private RadioButton radioNWDirection;
        private RadioButton radioNDirection;
        private RadioButton radioNEDirection;
        private RadioButton radioWDirection;
        private RadioButton radioEDirection;
        private RadioButton radioSWDirection;
        private RadioButton radioSDirection;
        private RadioButton radioSEDirection;
        /// <summary>
        /// The flag is kept here so that UpdateGradientViewModel can reapply it to the model after
        /// every re-initialisation.
        /// </summary>
        private bool showCopyButton;

        public SilverGradientPanel()
        {
            // The default gradient has two stops, White at offset 0 and Black at offset 1, with a
            // South direction.
            initialdesignerColor = new DesignerColor()
            {
                Type = ThemeGradientType.LinearGradient,
                GradientDirection = DesignerGradientDirection.South,
                GradientDefinition = new DesignerGradient[]{
                    new DesignerGradient()
                    {
                        Color = ColorUtilities.GetStringFromColor( System.Windows.Media.Colors.White),
                        Offset = 0
                    },
                    new DesignerGradient()
                    {
                        Color = ColorUtilities.GetStringFromColor( System.Windows.Media.Colors.Black),
                        Offset = 1
                    }}
            };
            ThemeManager.SetStyleKey(this, "SilverGradientPanel");
        }

        public DesignerColor DesignerColor
        {
            get
            {
                // Once a model exists, every read is rebuilt from the model through
                // ToDesignerColor, so it reflects edits made in the view model rather than the
                // starting colour.
                if (this.gradientViewModel != null && this.gradientViewModel.Model != null)
                {
                    return this.gradientViewModel.Model.ToDesignerColor();
                }
                else
                {
                    return this.initialdesignerColor;
                }
            }
            set
            {
                // Null and non-linear colours are ignored without error, and the previous colour
                // stays in effect.
                if (value == null) return;
                if (value.Type != ThemeGradientType.LinearGradient) return;

                this.initialdesignerColor = value;
                // Before the template is applied this does nothing, because the view model is
                // null; OnApplyTemplate applies the stored colour later.
                this.UpdateGradientViewModel();
            }
        }

        public SilverThemeGradient ThemeGradient { get; set; }

        public bool ShowCopyButton
        {
            get
            {
                return this.showCopyButton;
            }
            set
            {
                this.showCopyButton = value;
                // With a view model present, the flag is pushed to the current model at once.
                // Without one, it is only stored and is applied by UpdateGradientViewModel.
                if (this.gradientViewModel != null) this.gradientViewModel.Model.CanCopyFromAnotherElement = this.showCopyButton;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each template part is first unhooked from the previous template's element before
            // being looked up again, so a re-applied template does not leave handlers on old
            // buttons. The same pattern repeats for the radio buttons and the copy button.
            if (this.btnAddGradientStop != null) this.btnAddGradientStop.Click -= new RoutedEventHandler(this.OnBtnAddGradientStopClick);
            this.btnAddGradientStop = this.GetTemplateChild("btnAddGradientStop") as ButtonBase;
            if (this.btnAddGradientStop != null) this.btnAddGradientStop.Click += new RoutedEventHandler(this.OnBtnAddGradientStopClick);

            this.gradientModelListBox = this.GetTemplateChild("gradientStopListBox") as ListBox;
            if (this.gradientModelListBox != null) this.gradientModelListBox.SelectionChanged += new SelectionChangedEventHandler(this.getGradientModelListbox);

            this.gradientPreview = this.GetTemplateChild("gradientPreview") as BrushPreview;
            this.layoutRoot = this.GetTemplateChild("LayoutRoot") as Grid;
            // The cast throws if the DataContext is some other type. If LayoutRoot is absent, the
            // previous view model reference is kept.
            if (this.layoutRoot != null) this.gradientViewModel = (SilverGradientViewModel)this.layoutRoot.DataContext;

            if (this.radioNWDirection != null)
            {
                this.radioNWDirection.Checked -= new RoutedEventHandler(this.OnDirectionChanged);
            }
            this.radioNWDirection = this.GetTemplateChild("radioNWDirection") as RadioButton;
            if (this.radioNWDirection != null)
            {
                // The Tag carries the direction that OnDirectionChanged reads back; each of the
                // eight radio buttons is tagged this way.
                this.radioNWDirection.Tag = DesignerGradientDirection.NorthWest;
                this.radioNWDirection.Checked += new RoutedEventHandler(this.OnDirectionChanged);
            }

            if (this.radioNDirection != null)
            {
                this.radioNDirection.Checked -= new RoutedEventHandler(this.OnDirectionChanged);
            }
            this.radioNDirection = this.GetTemplateChild("radioNDirection") as RadioButton;
            if (this.radioNDirection != null)
            {
                this.radioNDirection.Tag = DesignerGradientDirection.North;
                this.radioNDirection.Checked += new RoutedEventHandler(this.OnDirectionChanged);
            }

            if (this.radioNEDirection != null)
            {
                this.radioNEDirection.Checked -= new RoutedEventHandler(this.OnDirectionChanged);
            }
            this.radioNEDirection = this.GetTemplateChild("radioNEDirection") as RadioButton;
            if (this.radioNEDirection != null)
            {
                this.radioNEDirection.Tag = DesignerGradientDirection.NorthEast;
                this.radioNEDirection.Checked += new RoutedEventHandler(this.OnDirectionChanged);
            }

            if (this.radioWDirection != null)
            {
                this.radioWDirection.Checked -= new RoutedEventHandler(this.OnDirectionChanged);
            }
            this.radioWDirection = this.GetTemplateChild("radioWDirection") as RadioButton;
            if (this.radioWDirection != null)
            {
                this.radioWDirection.Tag = DesignerGradientDirection.West;
                this.radioWDirection.Checked += new RoutedEventHandler(this.OnDirectionChanged);
            }

            if (this.radioEDirection != null)
            {
                this.radioEDirection.Checked -= new RoutedEventHandler(this.OnDirectionChanged);
            }
            this.radioEDirection = this.GetTemplateChild("radioEDirection") as RadioButton;
            if (this.radioEDirection != null)
            {
                this.radioEDirection.Tag = DesignerGradientDirection.East;
                this.radioEDirection.Checked += new RoutedEventHandler(this.OnDirectionChanged);
            }

            if (this.radioSWDirection != null)
            {
                this.radioSWDirection.Checked -= new RoutedEventHandler(this.OnDirectionChanged);
            }
            this.radioSWDirection = this.GetTemplateChild("radioSWDirection") as RadioButton;
            if (this.radioSWDirection != null)
            {
                this.radioSWDirection.Tag = DesignerGradientDirection.SouthWest;
                this.radioSWDirection.Checked += new RoutedEventHandler(this.OnDirectionChanged);
            }

            if (this.radioSDirection != null)
            {
                this.radioSDirection.Checked -= new RoutedEventHandler(this.OnDirectionChanged);
            }
            this.radioSDirection = this.GetTemplateChild("radioSDirection") as RadioButton;
            if (this.radioSDirection != null)
            {
                this.radioSDirection.Tag = DesignerGradientDirection.South;
                this.radioSDirection.Checked += new RoutedEventHandler(this.OnDirectionChanged);
            }

            if (this.radioSEDirection != null)
            {
                this.radioSEDirection.Checked -= new RoutedEventHandler(this.OnDirectionChanged);
            }
            this.radioSEDirection = this.GetTemplateChild("radioSEDirection") as RadioButton;
            if (this.radioSEDirection != null)
            {
                this.radioSEDirection.Tag = DesignerGradientDirection.SouthEast;
                this.radioSEDirection.Checked += new RoutedEventHandler(this.OnDirectionChanged);
            }

            if (this.btnCopyFrom != null) this.btnCopyFrom.Click -= new RoutedEventHandler(OnCopyFromClick);
            this.btnCopyFrom = this.GetTemplateChild("btnCopyFrom") as ButtonBase;
            if (this.btnCopyFrom != null) this.btnCopyFrom.Click += new RoutedEventHandler(OnCopyFromClick);


            // This must run after all eight radio buttons are fetched, because
            // UpdateSelectedRadioButton dereferences each of them.
            this.UpdateGradientViewModel();
        }

        private void OnCopyFromClick(object sender, RoutedEventArgs e)
        {
            // Opens a gradient dialog, preloaded with the current brush, inside a drop-down layer
            // centred by CenterLayoutStrategy.
            SilverDropDownLayer layer = new SilverDropDownLayer();
            SilverGradientDialog dlg = new SilverGradientDialog();

            dlg.SelectedBrush = this.DesignerColor.GetBrush();
            layer.Content = dlg;
            // The layer closes on any dialog close. Only a true DialogResult converts the chosen
            // brush back, and it is assigned through the DesignerColor setter, which ignores null
            // or non-linear results and otherwise re-seeds the view model.
            dlg.DialogClosed += delegate { 
                                            layer.Close();
                                            if (dlg.DialogResult == true)
                                            {
                                                this.DesignerColor = DesignerColorUtilities.ConvertToDesignerColor(dlg.SelectedBrush);                                              
                                            }
                                         };
            layer.LayoutStrategy = new CenterLayoutStrategy();
            layer.Show();
        }

        private void OnDirectionChanged(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb == null) return;
            // A radio button without a Tag is ignored; only Tags set in OnApplyTemplate reach the
            // cast below.
            if (rb.Tag == null) return;

            DesignerGradientDirection direction = (DesignerGradientDirection)rb.Tag;


            if (this.gradientViewModel == null || this.gradientViewModel.Model == null)
            {
                // With no model yet, the direction goes into the starting colour, so the next
                // seeding of the view model uses it.
                this.initialdesignerColor.GradientDirection = direction;
                return;
            }
            // The value is read from the model, changed, and then assigned back, so the change
            // passes through the model's DesignerColor setter.
            DesignerColor dc = this.gradientViewModel.Model.DesignerColor;
            dc.GradientDirection = direction;
            this.gradientViewModel.Model.DesignerColor = dc;
        }

        private void OnBtnAddGradientStopClick(object sender, RoutedEventArgs e)
        {
            if (this.gradientViewModel == null) return;
            this.gradientViewModel.CreateNewGradientStop();
        }

        private void getGradientModelListbox(object sender, SelectionChangedEventArgs e)
        {
            // This handler expects the view model and its Model to exist; the selected index, -1
            // when nothing is selected, is copied straight into Index.
            gradientViewModel.Model.Index = this.gradientModelListBox.SelectedIndex;
        }

        private void UpdateGradientViewModel()
        {
            // This does nothing until OnApplyTemplate has supplied a view model.
            if (this.gradientViewModel == null) return;
            this.gradientViewModel.Initialize(this.initialdesignerColor);
            // Initialize runs first, so the copy flag is applied to the model it leaves in place.
            this.gradientViewModel.Model.CanCopyFromAnotherElement = this.showCopyButton;

            UpdateSelectedRadioButton();
        }

        /// <summary>
        /// Checks exactly the radio button that matches the starting colour's direction. Checking
        /// it raises Checked, so OnDirectionChanged writes the same direction into the freshly
        /// initialised model. All eight radio buttons must be non-null here.
        /// </summary>
        private void UpdateSelectedRadioButton()
        {
            this.radioNWDirection.IsChecked = this.initialdesignerColor.GradientDirection == DesignerGradientDirection.NorthWest;
            this.radioNDirection.IsChecked = this.initialdesignerColor.GradientDirection == DesignerGradientDirection.North;
            this.radioNEDirection.IsChecked = this.initialdesignerColor.GradientDirection == DesignerGradientDirection.NorthEast;
            this.radioWDirection.IsChecked = this.initialdesignerColor.GradientDirection == DesignerGradientDirection.West;
            this.radioEDirection.IsChecked = this.initialdesignerColor.GradientDirection == DesignerGradientDirection.East;
            this.radioSWDirection.IsChecked = this.initialdesignerColor.GradientDirection == DesignerGradientDirection.SouthWest;
            this.radioSDirection.IsChecked = this.initialdesignerColor.GradientDirection == DesignerGradientDirection.South;
            this.radioSEDirection.IsChecked = this.initialdesignerColor.GradientDirection == DesignerGradientDirection.SouthEast;
        }
    }
}
