/*
 * Wraps a node model in a tree item that grows lazily. No child nodes exist until the first
 * expand, and a model whose children load asynchronously is initialized first and filled in once
 * it reports ready. Child nodes are kept in childNodes and mirrored at the same positions in the
 * template's children panel, whose visibility follows Expanded. A dynamic children model keeps
 * both in step through added and removed events, which are replayed on the user interface thread.
 * Style comes from the model, from theme keys or from the tree's defaults, and mouse input reaches
 * the tree as selection, click and drag calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Tree;
using TorveNor.SL;

namespace NorbeTix.UI.Controls.Timber
{
    /// <summary>
    /// One node of a SilverTree: shows its model (the node's DataContext and Content) and, once
    /// expanded, a SilverNode for each of the model's children in its template's "childrenPanel".
    /// Clicks select the node through its tree, a move with the button down drags it.
    /// </summary>
    public class SilverNode : ContentControl, IDisposable
    {
        /// <summary>
        /// Setting it true builds the children on first use, shows the children panel and, once the
        /// node is loaded, asks the tree to scroll. Setting it false only hides the panel, so
        /// children already built are kept.
        /// </summary>
        public static readonly DependencyProperty ExpandedProperty = DependencyProperty.Register("Expanded", typeof(bool), typeof(SilverNode),
                                                                                 new PropertyMetadata(false, OnExpandedChanged));
        /// <summary>
        /// No change callback is registered, so setting it only changes the stored value that the
        /// template can bind to.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(SilverNode),
                                                                                 new PropertyMetadata(false));

        private readonly ISilverNodeModel model;
        private readonly SilverTree tree;
        private readonly SilverNode parentNode;
        /// <summary>
        /// Child nodes in the model's order. Each index here is also the child's index in
        /// childrenPanel, and AddChild and the removal handler keep that true.
        /// </summary>
        private readonly List<SilverNode> childNodes = new List<SilverNode>();
        /// <summary>
        /// Null until a template with a Panel named childrenPanel is applied; children built before
        /// that are only added to it in OnApplyTemplate.
        /// </summary>
        private Panel childrenPanel;
        /// <summary>
        /// Set once the children are built and never cleared, so LoadChildren builds only once and
        /// model add events are ignored until then.
        /// </summary>
        private bool childrenLoaded;
        /// <summary>
        /// Press position relative to this node, non-null only between a left press handled here
        /// and the release that follows it.
        /// </summary>
        private Point? dragStart;

        public SilverNode(ISilverNodeModel model, SilverTree tree)
            : this(model, tree, null)
        {
        }

        /// <summary>
        /// A child node takes its tree from its parent, so every node below a root shares that
        /// root's tree.
        /// </summary>
        public SilverNode(ISilverNodeModel model, SilverNode parentNode)
            : this(model, parentNode.Tree, parentNode)
        {
        }

        private SilverNode(ISilverNodeModel model, SilverTree tree, SilverNode parentNode)
        {
            this.model = model;
            this.tree = tree;
            this.parentNode = parentNode;
            // The model is both the binding source for the template and the displayed content.
            this.DataContext = model;
            this.Content = model;
            ISilverUINodeModel uiModel = model as ISilverUINodeModel;
            // Gives a model that asks for it a reference back to this view.
            if (uiModel != null) uiModel.SetView(this);
            // Styled before any children are built, so leaf status here comes only from the model.
            UpdateStyle();
            ISilverTreeDynamicModel dynamicChildren = model.Children as ISilverTreeDynamicModel;
            if (dynamicChildren != null)
            {
                // These handlers stay attached until Dispose removes them.
                dynamicChildren.NodeAdded += OnModelNodeAdded;
                dynamicChildren.NodeRemoved += OnModelNodeRemoved;
            }
        }

        public object NodeData
        {
            get { return model; }
        }

        public SilverTree Tree
        {
            get { return tree; }
        }

        public SilverNode ParentNode
        {
            get { return parentNode; }
        }

        public SilverNode[] ChildNodes
        {
            // Returns a copy, so callers cannot change the list that mirrors the panel.
            get { return childNodes.ToArray(); }
        }

        /// <summary>
        /// Depth below the root node (the root is 0).
        /// </summary>
        public int Level
        {
            // Walks up the parent chain on every read: a node three levels down makes three
            // recursive calls.
            get { return parentNode == null ? 0 : parentNode.Level + 1; }
        }

        /// <summary>
        /// The model holds child nodes now (an async model that has not loaded them holds none).
        /// </summary>
        public bool HasChildren
        {
            get { return model.Children != null && model.Children.Nodes != null && model.Children.Nodes.Length > 0; }
        }

        /// <summary>
        /// Position among the parent's child nodes (the root is 0).
        /// </summary>
        public int SiblingIndex
        {
            // A linear search; a node already removed from its parent's list gets -1.
            get { return parentNode == null ? 0 : parentNode.childNodes.IndexOf(this); }
        }

        public bool IsFirstSibling
        {
            get { return SiblingIndex == 0; }
        }

        public bool IsLastSibling
        {
            // The root counts as last because it has no siblings.
            get { return parentNode == null || SiblingIndex == parentNode.childNodes.Count - 1; }
        }

        public bool IsSelectable
        {
            get { return model.IsSelectable; }
        }

        /// <summary>
        /// A node whose model has no children; a fake leaf (ISilverTreeModelEx) counts as a leaf
        /// until its children are loaded.
        /// </summary>
        public bool IsLeaf
        {
            get
            {
                ISilverTreeModel children = model.Children;
                if (children == null) return true;
                ISilverTreeModelEx childrenEx = children as ISilverTreeModelEx;
                if (childrenEx != null && childrenEx.IsFakeLeaf) return true;
                // An async model that is not yet initialized counts as a branch, so the node shows
                // as expandable before its children are known. A fake leaf stays a leaf even then,
                // because that check comes first.
                if (children is ISilverTreeAsyncModel && !((ISilverTreeAsyncModel)children).IsInitialized) return false;
                return children.Nodes == null || children.Nodes.Length == 0;
            }
        }

        public bool Expanded
        {
            get { return (bool)GetValue(ExpandedProperty); }
            set { SetValue(ExpandedProperty, value); }
        }

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public SilverNode FindFirstChild<T>() where T : SilverNode
        {
            // OfType also matches subclasses of T; the result is null when none is found.
            return childNodes.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Applies the model's own style, else the theme key the model names, else the tree's
        /// root, leaf or default node key.
        /// </summary>
        public void UpdateStyle()
        {
            bool leaf = IsLeaf;
            // For a leaf, LeafStyle wins and Style is the fallback; a branch never uses LeafStyle.
            Style style = leaf ? model.LeafStyle ?? model.Style : model.Style;
            if (style != null)
            {
                this.Style = style;
                return;
            }
            string key = leaf ? model.LeafStyleThemeKey : model.StyleThemeKey;
            // Example: a leaf with no LeafStyleThemeKey but with StyleThemeKey set uses
            // StyleThemeKey before any tree default is tried.
            if (string.IsNullOrEmpty(key) && leaf) key = model.StyleThemeKey;
            if (string.IsNullOrEmpty(key) && tree != null)
            {
                // Only a root node tries RootNodeStyleKey; other nodes go straight to the leaf or
                // branch default. A leaf with no leaf default then falls back to
                // DefaultNodeStyleKey.
                if (parentNode == null) key = tree.RootNodeStyleKey;
                if (string.IsNullOrEmpty(key)) key = leaf ? tree.DefaultLeafNodeStyleKey : tree.DefaultNodeStyleKey;
                if (string.IsNullOrEmpty(key)) key = tree.DefaultNodeStyleKey;
            }
            // With no style and no key, the current style is left as it was.
            if (!string.IsNullOrEmpty(key)) ThemeManager.SetStyleKey(this, key);
        }

        /// <summary>
        /// Called by the tree when it drops this node from its selection.
        /// </summary>
        internal void UnselectNode()
        {
            this.Selected = false;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Children may already exist when the template arrives, or the template may be applied
            // again, so the panel is cleared and refilled from childNodes in order.
            childrenPanel = GetTemplateChild("childrenPanel") as Panel;
            if (childrenPanel != null)
            {
                childrenPanel.Children.Clear();
                foreach (SilverNode child in childNodes) childrenPanel.Children.Add(child);
                childrenPanel.Visibility = Expanded ? Visibility.Visible : Visibility.Collapsed;
            }
            // Only names the template actually contains are passed on; a missing part is left out
            // of the dictionary rather than given as null.
            ISilverNodeModelWithProcessOfTemplate templateModel = model as ISilverNodeModelWithProcessOfTemplate;
            if (templateModel != null && templateModel.TemplateChildren != null)
            {
                Dictionary<string, DependencyObject> parts = new Dictionary<string, DependencyObject>();
                foreach (string name in templateModel.TemplateChildren)
                {
                    DependencyObject part = GetTemplateChild(name);
                    if (part != null) parts[name] = part;
                }
                templateModel.ProcessTemplate(parts);
            }
            ISilverNodeExpandedModel expandedModel = model as ISilverNodeExpandedModel;
            // Setting Expanded here goes through OnExpandedChanged, which loads the children and
            // shows the panel just found.
            if (expandedModel != null && expandedModel.IsExpanded) Expanded = true;
            ISilverNodeSelectedModel selectedModel = model as ISilverNodeSelectedModel;
            // Selection held by the model is requested through the tree rather than set on the
            // node directly.
            if (selectedModel != null && selectedModel.IsSelected && tree != null) tree.SelectNode(this);
        }

        private static void OnExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverNode node = (SilverNode)d;
            // Children are built before the panel is shown.
            if ((bool)e.NewValue) node.LoadChildren();
            if (node.childrenPanel != null)
                node.childrenPanel.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            // A node that is not yet loaded asks the tree for no scroll.
            if ((bool)e.NewValue && node.tree != null && node.IsLoaded) node.tree.ScrollNodeAfterExpand(node);
        }

        /// <summary>
        /// Builds the child nodes on first expand; an async model is initialized first and its
        /// children are built when it reports Initialized.
        /// </summary>
        private void LoadChildren()
        {
            if (childrenLoaded) return;
            ISilverTreeModel children = model.Children;
            if (children == null) return;
            ISilverTreeAsyncModel asyncChildren = children as ISilverTreeAsyncModel;
            // An uninitialized async model is only started here. The method returns without
            // setting childrenLoaded and runs again from OnChildrenInitialized.
            if (asyncChildren != null && !asyncChildren.IsInitialized)
            {
                // Removing before adding keeps a single subscription when the node is expanded
                // several times before the model is ready.
                asyncChildren.Initialized -= OnChildrenInitialized;
                asyncChildren.Initialized += OnChildrenInitialized;
                asyncChildren.Initialize();
                return;
            }
            // Marked loaded even when Nodes is null, so an empty model is not asked again.
            childrenLoaded = true;
            if (children.Nodes == null) return;
            foreach (ISilverNodeModel childModel in children.Nodes)
                AddChild(childModel, childNodes.Count);
            // Gaining children can change leaf status, so the style is chosen again.
            UpdateStyle();
        }

        private void OnChildrenInitialized(object sender, EventArgs e)
        {
            ((ISilverTreeAsyncModel)sender).Initialized -= OnChildrenInitialized;
            // Initialized may be raised on another thread; Send builds the children on the user
            // interface thread.
            SilverDispatcher.Send(LoadChildren);
        }

        private void AddChild(ISilverNodeModel childModel, int position)
        {
            // Sets the model's parent link only when it is missing, and never replaces an existing
            // one.
            if (childModel.ParentNode == null) childModel.ParentNode = model;
            SilverNode child = new SilverNode(childModel, this);
            // Clamps the model's position into range: with four children, position 10 becomes 4
            // and -2 becomes 0.
            position = Math.Max(0, Math.Min(position, childNodes.Count));
            childNodes.Insert(position, child);
            // Using the same index in the panel keeps it aligned with childNodes.
            if (childrenPanel != null) childrenPanel.Children.Insert(position, child);
            if (tree != null)
            {
                // An auto-expanded child loads its own children at once, so a whole new subtree is
                // built immediately, except where an async model must initialize first.
                if (tree.AutoExpandNewNodes) child.Expanded = true;
                tree.NodeAdded(child);
            }
        }

        private void OnModelNodeAdded(ISilverTreeModel sender, SilverTreeModelEventArgs args)
        {
            // Before the first load, LoadChildren reads the model's list in full, so adding the
            // node here as well would create the child twice.
            if (!childrenLoaded) return;
            SilverDispatcher.Send(() =>
            {
                AddChild(args.Node, args.NodePosition);
                UpdateStyle();
            });
        }

        private void OnModelNodeRemoved(ISilverTreeModel sender, SilverTreeModelEventArgs args)
        {
            SilverDispatcher.Send(() =>
            {
                // Matched by model reference; a removed model with no node here is ignored.
                SilverNode child = childNodes.FirstOrDefault(n => n.NodeData == args.Node);
                if (child == null) return;
                childNodes.Remove(child);
                if (childrenPanel != null) childrenPanel.Children.Remove(child);
                if (tree != null) tree.NodeRemoved(child);
                // Disposing detaches the model handlers of the child and of its whole subtree.
                child.Dispose();
                UpdateStyle();
            });
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A press already handled by an element inside the node neither selects the node nor
            // starts a drag.
            if (e.Handled) return;
            e.Handled = true;
            dragStart = e.GetPosition(this);
            // Capture makes moves and the release arrive here even when the pointer leaves the
            // node.
            CaptureMouse();
            if (tree != null)
            {
                tree.SelectNode(this);
                tree.OnNodeClicked(this);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moves without a press handled here, or after the button is up, report no drag.
            if (dragStart == null || tree == null || e.LeftButton != MouseButtonState.Pressed) return;
            tree.NodeDrag(this, dragStart.Value, e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (dragStart == null) return;
            Point start = dragStart.Value;
            // Cleared first so that later moves report no drag; the tree still gets the start
            // point saved here.
            dragStart = null;
            ReleaseMouseCapture();
            if (tree != null) tree.NodeDragEnd(this, start, e.GetPosition(this));
        }

        public void Dispose()
        {
            // Unhooks only model events and empties the lists; the node is not removed from its
            // parent or from its tree.
            ISilverTreeDynamicModel dynamicChildren = model.Children as ISilverTreeDynamicModel;
            if (dynamicChildren != null)
            {
                dynamicChildren.NodeAdded -= OnModelNodeAdded;
                dynamicChildren.NodeRemoved -= OnModelNodeRemoved;
            }
            foreach (SilverNode child in childNodes) child.Dispose();
            childNodes.Clear();
            if (childrenPanel != null) childrenPanel.Children.Clear();
        }
    }

    /// <summary>
    /// Event data naming a tree and one of its nodes (selection changes, clicks, added and removed
    /// nodes).
    /// </summary>
    public sealed class SilverTreeNodeEventArgs : EventArgs
    {
        public SilverTree Tree { get; set; }

        public SilverNode Node { get; set; }

        /// <summary>
        /// Null when no node is set, or when the node's data is not an ISilverNodeModel.
        /// </summary>
        public ISilverNodeModel NodeModel
        {
            get { return this.Node == null ? null : this.Node.NodeData as ISilverNodeModel; }
        }
    }
}
