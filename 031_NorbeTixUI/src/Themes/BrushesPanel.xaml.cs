/*
 * Code-behind for a panel that shows theme brushes as a tree of categories and controls, with a
 * property list and an editor beside it. SetEditorContext must be called first: it stores the
 * context and builds the tree, and the filter handler, the property loading and the DesignerColor
 * setter depend on that context. Selecting a control node loads its brushes into propertiesList,
 * and selecting a brush there passes it to propertiesEditor. DesignerColor turns the editor's
 * brush into a key-type designer color and back. Setting it reselects the matching tree node and
 * property while tree selection events are suppressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Themes
{
    public partial class BrushesPanel : UserControl
    {
        /// <summary>
        /// While true, OnBrushTreeSelectedNodeChanged ignores events, so the SelectNode call in the
        /// DesignerColor setter does not clear the editor's brush or refill the property list a
        /// second time.
        /// </summary>
        private bool treeEventsAreSuspended;

        /// <summary>
        /// Returned by DesignerColor when no brush is selected in the editor.
        /// </summary>
        private DesignerColor lastDesignerColor = null;

        public BrushesPanel()
        {
            InitializeComponent();
        }

        public void SetEditorContext(ThemeEditorContext editorContext)
        {
            EditorContext = editorContext;

            // An empty filter includes every control group.
            ThemeNodeModel brushesTreeRoot = GetBrushesTreeRoot(string.Empty);

            FillTree(brushesTree, brushesTreeRoot, OnBrushTreeSelectedNodeChanged);

            // Filter text that was already typed is applied again, so the tree shows only the
            // matching controls.
            if (txtFilter != null && !string.IsNullOrEmpty(txtFilter.Text))
                FillTreeBrushes(txtFilter.Text);
        }

        public DesignerColor LastDesignerColor
        {
            get
            {
                return this.lastDesignerColor;
            }
            set
            {
                this.lastDesignerColor = value;
            }
        }

        public DesignerColor DesignerColor
        {
            get
            {
                DesignerColor designerColor = null;
                if (propertiesEditor.ThemeBrush != null)
                {
                    // For category "Grid.Header", control "Cell" and property "Background" the key
                    // is "Grid.Header.Cell.Background". The setter reads back only the last two
                    // segments, so categories that contain dots still round-trip.
                    var key = string.Format("{0}.{1}.{2}", propertiesEditor.ThemeBrush.Category, propertiesEditor.ThemeBrush.Control, propertiesEditor.ThemeBrush.Property);
                    designerColor = new DesignerColor
                                        {
                                            Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.Key,
                                            ThemeBrushKey = key
                                        };
                    // Caching the result means a later read made while the editor has no brush
                    // returns this same key.
                    this.lastDesignerColor = designerColor;
                }
                else
                {
                    if(this.lastDesignerColor != null)
                        designerColor = this.lastDesignerColor;
                }
                return designerColor;
            }
            set
            {
                // The value is stored before the checks below, so it is remembered even when it
                // cannot be shown in the tree.
                this.lastDesignerColor = value;

                if (EditorContext == null)
                    return;

                if (value == null)
                    return;
                if (value.Type != TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.Key)
                    return;

                // "Grid.Header.Cell.Background" gives control "Cell" and property "Background"; a
                // key with fewer than three segments is ignored.
                var parts = value.ThemeBrushKey.Split('.');
                if (parts.Length < 3)
                    return;

                var controlName = parts[parts.Length - 2];
                var propertyName = parts[parts.Length - 1];

                // The category is not compared, so controls with the same name under different
                // categories cannot be told apart here.
                SilverNode node = this.brushesTree.FindNode(n => n.Label == controlName);
                if (node != null)
                {
                    this.treeEventsAreSuspended = true;
                    this.brushesTree.SelectNode(node);
                    // This is called directly because the suppressed selection handler will not
                    // fill the list.
                    FillControlProperties((ControlTreeNodeModel)node.NodeData);

                    // ItemsSource was just set by FillControlProperties, so the property is looked
                    // up among this control's brushes.
                    IEnumerable<SilverThemeBrush> source = (IEnumerable<SilverThemeBrush>)this.propertiesList.ItemsSource;
                    if (source != null)
                    {
                        var m = source.FirstOrDefault(item => item.Property == propertyName);
                        if (m != null)
                        {
                            this.propertiesList.SelectedItem = m;
                        }
                    }
                    this.brushesPropertiesPanel.Visibility = Visibility.Visible;
                    // Scrolling waits for Loaded so the list is laid out first; each time this
                    // branch runs, another handler is added.
                    this.propertiesList.Loaded += (sender, args) =>
                    {
                        propertiesList.ScrollIntoView(propertiesList.SelectedItem);
                    };

                    this.treeEventsAreSuspended = false;
                }
                
            }
        }

        /// <summary>
        /// Only control nodes show the property panel. Any other node model, including a null one,
        /// collapses the panel.
        /// </summary>
        private void OnBrushTreeSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if (this.treeEventsAreSuspended)
                return;

            if(args.NodeModel is ControlTreeNodeModel)
            {
                // Clearing the editor's brush makes the DesignerColor getter fall back to
                // lastDesignerColor until a property is chosen.
                this.propertiesEditor.ThemeBrush = null;
                this.brushesPropertiesPanel.Visibility = Visibility.Visible;
                FillControlProperties((ControlTreeNodeModel)args.NodeModel);
            }
            else
            {
                this.brushesPropertiesPanel.Visibility = Visibility.Collapsed;
            }
        }

        private void OnBrushFilterTextBoxChanged(object sender, TextChangedEventArgs e)
        {
            // Text typed before SetEditorContext is ignored because building the tree needs the
            // context's brushes.
            if (EditorContext == null)
                return;

            TextBox textBox = (TextBox)sender;
            if (textBox != null)
                FillTreeBrushes(textBox.Text);
        }

        private void OnSelectedPropertyChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = (ListBox)sender;
            if (listBox == null) return;

            // A cleared selection leaves the editor as it is.
            var brush = (SilverThemeBrush)listBox.SelectedItem;
            if (brush == null)
                return;

            this.propertiesEditor.EditorContext = EditorContext;
            this.propertiesEditor.ThemeBrush = brush;
            this.propertiesEditor.Visibility = Visibility.Visible;
        }

        private void FillTree(SilverTree tree, ThemeNodeModel nodeModel, Action<object, SilverTreeNodeEventArgs> selectAction)
        {
            tree.RootModelNode = nodeModel;
            tree.ExpandAll();

            // The handler is called with empty args, so the panel resets as if nothing were
            // selected.
            if (selectAction != null)
                selectAction(tree, new SilverTreeNodeEventArgs());
        }

        private void FillTreeBrushes()
        {
            FillTreeBrushes(string.Empty);
        }

        private void FillTreeBrushes(string filter)
        {
            brushesTree.RootModelNode = GetBrushesTreeRoot(filter);
            brushesTree.ExpandAll();
            // The same reset runs after the rebuild and collapses the properties panel.
            OnBrushTreeSelectedNodeChanged(brushesTree, new SilverTreeNodeEventArgs());
        }

        private void FillControlProperties(ControlTreeNodeModel nodeModel)
        {
            // The editor stays hidden until a property is picked from the new list.
            this.propertiesEditor.Visibility = Visibility.Collapsed;

            if (nodeModel == null)
                return;

            propertiesList.ItemsSource = EditorContext.GetThemeBrushes(nodeModel.Category, nodeModel.Control);
        }

        private ThemeNodeModel GetBrushesTreeRoot(string filter)
        {
            var root = new ThemeNodeModel("Root");
            // Brushes are grouped by Category and then, within each category, by Control, giving
            // one pair for each category and control group.
            var groupedByCategory =
                from themeBrush in EditorContext.Brushes
                group themeBrush by themeBrush.Category into level1
                from level2 in
                    (from themeBrush in level1
                     group themeBrush by themeBrush.Control)
                select new {level1, level2};

            // The filter matches control names by prefix, ignoring case, and the surviving groups
            // are then regrouped by category, so categories with no matching control are left out.
            // The filter "bu" keeps "Button" but not "ToggleButton".
            foreach (var gr in groupedByCategory
                .Where(a => string.IsNullOrEmpty(filter) || a.level2.Key.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase))
                .GroupBy(a => a.level1.Key, a => a.level2))
            {
                // A dotted category becomes nested nodes: "Grid.Header" creates or reuses "Grid"
                // and then "Header" under it.
                var categoryParsed = gr.Key.Split('.');

                var current = root;
                foreach (var categoryPart in categoryParsed)
                {
                    // Existing children are reused, so categories that share a prefix share their
                    // nodes.
                    ThemeNodeModel child = current.GetChildren(categoryPart);
                    if (child == null)
                    {
                        child = new CategoryTreeNodeModel(categoryPart);
                        current.AddChildren(child);
                    }
                    current = child;
                }

                foreach (var controlGroup in gr)
                {
                    // Each control node is built from the control name and the full dotted
                    // category.
                    var control = new ControlTreeNodeModel(controlGroup.Key, gr.Key);
                    current.AddChildren(control);
                }
            }

            return root;
        }
    }
}
