/*
 * Shows a theme brush as a preview, along with its resource name and whether it is a Color or a
 * Gradient. When the editor context is not read-only, clicking the preview opens a menu to pick
 * another resource, edit the current one, or create a new one. Assigning ThemeBrush redraws the
 * view through UpdateEditor, which resolves colors through EditorContext, so EditorContext must be
 * set before a brush with a Color or Gradient is assigned. Each menu action opens a dialog and
 * applies its change only when that dialog closes with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using NorbeTix.UI.Utilities;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Themes
{
    public partial class BrushPropertiesEditor : UserControl
    {
        /// <summary>
        /// Brush being shown; in every method here a non-null Color takes precedence over Gradient.
        /// </summary>
        private SilverThemeBrush themeBrush;
        private ThemeEditorContext editorContext;

        public BrushPropertiesEditor()
        {
            InitializeComponent();
        }

        public ThemeEditorContext EditorContext
        {
            get
            {
                return editorContext;
            }
            set
            {
                editorContext = value;

                this.BrushPreview.Cursor = Cursors.Arrow;
                // Unsubscribing before the conditional subscribe stops repeated assignments from
                // attaching the handler twice. Removing a handler that was never attached does
                // nothing, and a null or read-only context leaves the preview inert with the arrow
                // cursor.
                this.BrushPreview.MouseLeftButtonDown -= new MouseButtonEventHandler(OnPreviewMouseLeftButtonDown);
                if (editorContext != null && !editorContext.IsReadOnly)
                {
                    this.BrushPreview.Cursor = Cursors.Hand;
                    this.BrushPreview.MouseLeftButtonDown += new MouseButtonEventHandler(OnPreviewMouseLeftButtonDown);
                }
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
                UpdateEditor();
            }
        }

        private void UpdateEditor()
        {
            if (themeBrush == null)
                return;

            DesignerColor dc = null;
            // If both Color and Gradient are null, dc stays null and the method returns, so the
            // preview and text boxes keep whatever they showed before.
            if (themeBrush.Color != null)
            {
                dc = ColorUtilities.ToDesignerColor(EditorContext.GetThemeColor(themeBrush.Color));
                txtBrushName.Text = themeBrush.Color;
                txtBrushType.Text = "Color";
            }
            else if (themeBrush.Gradient != null)
            {                    
                dc = ColorUtilities.ToDesignerColor(EditorContext.GetThemeGradient(themeBrush.Gradient));
                txtBrushName.Text = themeBrush.Gradient;
                txtBrushType.Text = "Gradient";
            }

            if (dc == null)
                return;

            BrushPreview.Brush = ColorUtilities.GetBrush(EditorContext.ResolveColors(dc));
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A new menu is built on every click. Each item's Tag holds the Action to run, and the
            // MenuItemClicked handler casts and invokes it, ignoring items without a Tag.
            ContextMenuView cmv = new ContextMenuView(new ContextMenuItem[]{
                new ContextMenuItem(){ Label = "Pick", Tag = new Action(PickBrushElement) },
                new ContextMenuItem(){ Label = "Edit", Tag = new Action(EditBrushElement) },
                new ContextMenuItem(){ Label = "New", Tag = new Action(CreateBrushElement) }
            });
            cmv.AutoCloseMenu = cmv.AutoHideMenu = true;
            cmv.MenuItemClicked += (ContextMenuView s, ContextMenuItem args) =>
            {
                if (args.Tag != null)
                {
                    ((Action)args.Tag).Invoke();
                }
            };
            cmv.ShowAtLeft(this.BrushPreview);
        }


        private void PickBrushElement()
        {
            // On OK the selection dialog writes the chosen name into the brush it was given and
            // clears the other kind, so dlg.ThemeBrush carries the change. Reassigning ThemeBrush
            // then runs the setter and redraws the preview.
            BrushSelectionDialog dlg = new BrushSelectionDialog(themeBrush, EditorContext);
            dlg.Closed += (sender, args) =>
            {
                if (dlg.DialogResult == true)
                {
                    EditorContext.UpdateThemeBrush(dlg.ThemeBrush);
                    this.ThemeBrush = dlg.ThemeBrush;
                }
            };
            dlg.Show();
        }
        private void EditBrushElement()
        {
            if (themeBrush == null)
                return;

            EditThemeElement dialog = new EditThemeElement();

            // Edit changes the existing named resource in place, so every brush referring to that
            // name sees the new value; the panel starts from the resource's current color.
            if (themeBrush.Color != null)
            {
                SilverColorPanel colorPanel = new SilverColorPanel { ShowRecentColors = false };
                colorPanel.DesignerColor = editorContext.GetDesignerColorByResourceName(themeBrush.Color);

                dialog.WindowTitle = "Edit Color";
                dialog.DialogContent.Content = colorPanel;
                dialog.Closed += (sender, args) =>
                {
                    if (dialog.DialogResult == true)
                    {
                        EditorContext.UpdateThemeColor(themeBrush.Color, colorPanel.DesignerColor);
                        // ThemeBrush is not reassigned here, so its setter does not fire; Refresh
                        // and UpdateEditor are called explicitly to redraw.
                        this.ThemeBrush.Refresh();
                        this.UpdateEditor();
                    }
                };

            }
            else if (themeBrush.Gradient != null)
            {
                SilverGradientPanel gradientPanel = new SilverGradientPanel();
                gradientPanel.DesignerColor = editorContext.GetDesignerColorByResourceName(themeBrush.Gradient);

                dialog.WindowTitle = "Edit Gradient";
                dialog.DialogContent.Content = gradientPanel;
                dialog.Closed += (sender, args) =>
                {
                    if (dialog.DialogResult == true)
                    {
                        EditorContext.UpdateThemeGradient(themeBrush.Gradient, gradientPanel.DesignerColor);
                        this.ThemeBrush.Refresh();
                        this.UpdateEditor();
                    }
                };
            }
            dialog.Show();
        }

        private void CreateBrushElement()
        {
            if (themeBrush == null)
                return;

            EditThemeElement dialog = new EditThemeElement();

            // Create starts the panel from the current resource's color, but on OK it adds a new
            // resource instead of changing the old one and points the brush at it.
            if (themeBrush.Color != null)
            {
                SilverColorPanel colorPanel = new SilverColorPanel { ShowRecentColors = false };
                colorPanel.DesignerColor = editorContext.GetDesignerColorByResourceName(themeBrush.Color);

                dialog.WindowTitle = "Create Color";
                dialog.DialogContent.Content = colorPanel;
                dialog.Closed += (sender, args) =>
                {
                    if (dialog.DialogResult == true)
                    {
                        EditorContext.AddThemeColor(colorPanel.DesignerColor);
                        var b = ThemeBrush;
                        // The brush takes the name of the last entry in Colors after the add; for
                        // example, with 12 colors before the add, it reads index 12 of the 13.
                        b.Color = EditorContext.Colors[EditorContext.Colors.Count - 1].Name;
                        // Assigning the same object back runs the setter, so the preview and name
                        // box switch to the new resource.
                        ThemeBrush = b;
                        ThemeBrush.Refresh();
                    }
                };

            }
            else if (themeBrush.Gradient != null)
            {
                SilverGradientPanel gradientPanel = new SilverGradientPanel();
                gradientPanel.DesignerColor = editorContext.GetDesignerColorByResourceName(themeBrush.Gradient);

                dialog.WindowTitle = "Create Gradient";
                dialog.DialogContent.Content = gradientPanel;
                dialog.Closed += (sender, args) =>
                {
                    if (dialog.DialogResult == true)
                    {
                        EditorContext.AddThemeGradient(gradientPanel.DesignerColor);
                        var b = ThemeBrush;
                        // Same as the color case, but reading the last entry of Gradients.
                        b.Gradient = EditorContext.Gradients[EditorContext.Gradients.Count - 1].Name;
                        ThemeBrush = b;
                        ThemeBrush.Refresh();
                    }
                };
            }
            dialog.Show();
        }
    }
}
