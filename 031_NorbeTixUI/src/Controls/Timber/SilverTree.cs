/*
 * Displays a tree of SilverNode visuals built from an ISilverNodeModel root, which becomes the
 * control's Content, and keeps the selection, drag, scrolling and style state for it. Nodes call
 * back into the internal methods for selection, clicks, drags and additions or removals, and the
 * tree turns those calls into its public events. Style-key changes reach nodes through a
 * breadth-first walk of ChildNodes starting at the root. Double-clicks are detected from two
 * unhandled mouse-ups within a 250 ms timer window. A double-click that lands while SelectNode is
 * running is deferred until that selection finishes, so expansion toggles the newly selected node.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using NorbeTix.UI.Tree;
using System.Windows.Browser;
using System.Windows.Threading;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using TorveNor.SL;

namespace NorbeTix.UI.Controls.Timber
{
    public class SilverTree : ContentControl,IDisposable
    {
        /// <summary>
        /// A change to this key restyles only the root node, and nothing happens before a root
        /// exists.
        /// </summary>
        public static DependencyProperty RootNodeStyleKeyProperty = DependencyProperty.Register("RootNodeStyleKey", typeof(string),
                                                                                   typeof(SilverTree),
                                                                                   new PropertyMetadata(OnRootNodeStyleKeyChanged));
        private static void OnRootNodeStyleKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverTree tree = d as SilverTree;
            if (tree == null) return;
            SilverNode rootNode = tree.RootNode;
            if (rootNode != null)
            {
                rootNode.UpdateStyle();
            }
        }

        public static DependencyProperty DefaultNodeStyleKeyProperty = DependencyProperty.Register("DefaultNodeStyleKey", typeof(string),
                                                                                   typeof(SilverTree),
                                                                                   new PropertyMetadata(OnDefaultNodeStyleKeyChanged));
        /// <summary>
        /// Every node reachable from the root through ChildNodes gets UpdateStyle, because any
        /// non-root node may fall back to this key.
        /// </summary>
        private static void OnDefaultNodeStyleKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverTree tree = d as SilverTree;
            if (tree == null) return;
            foreach (var node in tree.EnumerateNodes())
            {
                node.UpdateStyle();
            }
        }

        public static DependencyProperty DefaultLeafNodeStyleKeyProperty = DependencyProperty.Register("DefaultLeafNodeStyleKey", typeof(string),
                                                                                   typeof(SilverTree),
                                                                                   new PropertyMetadata(OnDefaultLeafNodeStyleKeyChanged));
        /// <summary>
        /// Walks the same breadth-first set as the default key but restyles only nodes whose IsLeaf
        /// is true.
        /// </summary>
        private static void OnDefaultLeafNodeStyleKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverTree tree = d as SilverTree;
            if (tree == null) return;
            foreach (var node in tree.EnumerateNodes())
            {
                if (!node.IsLeaf) continue;
                node.UpdateStyle();
            }
        }
        
        public static DependencyProperty EnableLinesProperty = DependencyProperty.Register("EnableLines", typeof (bool), typeof (SilverTree),
                                                                                 new PropertyMetadata(false));
        /// <summary>
        /// Defaults to Single; with None, SelectNode returns at once, so neither clicks nor the
        /// SelectedNode setter can add to the selection.
        /// </summary>
        public static DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SilverTreeSelectionMode), typeof(SilverTree),
                                                                                 new PropertyMetadata(SilverTreeSelectionMode.Single));

        /// <summary>
        /// The getter turns an unset or null value into an empty string, so callers never receive
        /// null.
        /// </summary>
        public string RootNodeStyleKey
        {
            get { return (string) GetValue(RootNodeStyleKeyProperty) ?? string.Empty; }
            set { SetValue(RootNodeStyleKeyProperty, value); }
        }

        public string DefaultNodeStyleKey
        {
            get { return (string)GetValue(DefaultNodeStyleKeyProperty) ?? string.Empty; }
            set { SetValue(DefaultNodeStyleKeyProperty, value); }
        }

        public string DefaultLeafNodeStyleKey
        {
            get { return (string)GetValue(DefaultLeafNodeStyleKeyProperty) ?? string.Empty; }
            set { SetValue(DefaultLeafNodeStyleKeyProperty, value); }
        }

        public bool EnableLines
        {
            get { return (bool)GetValue(EnableLinesProperty); }
            set { SetValue(EnableLinesProperty, value);  }
        }

        public SilverTreeSelectionMode SelectionMode
        {
            get { return (SilverTreeSelectionMode) GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// The timer's 250 ms interval is the double-click window; its Tick only stops it, so a
        /// running timer means one click is still pending.
        /// </summary>
        public SilverTree()
        {
            ThemeManager.SetStyleKey(this, "ClassicTree");
            AutoExpandNewNodes = false;
            doubleClickTimer = new DispatcherTimer();
            doubleClickTimer.Interval = TimeSpan.FromMilliseconds(250d);
            doubleClickTimer.Tick += OnDoubleClickTimerTick;
        }
        public event EventHandler<SilverTreeNodeEventArgs> NodeClicked;
        public event SilverTreeDoubleClickEventHandler DoubleClicked;
        public event SilverTreeNodeEventHandler SelectedNodeChanged;

        private ISilverNodeModel rootModelNode;
        private SilverNode rootNode;
        private ScrollViewer scrollViewer;
        /// <summary>
        /// Guards SelectNode against re-entry, for example from handlers of SelectedNodeChanged or
        /// from ancestor expansion, and also tells the mouse handler to defer a double-click.
        /// </summary>
        private bool selectionInProgress;
        private DispatcherTimer doubleClickTimer;
        /// <summary>
        /// Set when a double-click arrives during a selection; the finally block of SelectNode
        /// raises it afterwards.
        /// </summary>
        private bool shouldRaiseDoubleClick;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The part may be missing from the template, which leaves scrollViewer null; the
            // scroll helpers check for that and do nothing.
            scrollViewer = GetTemplateChild("scrollViewer") as ScrollViewer;
        }
        
        /// <summary>
        /// Replacing the model disposes the old root visual before building the new one.
        /// ApplyTemplate runs before Expanded is set so the node's template parts exist when it
        /// expands. Assigning the same instance returns early, so nothing is rebuilt.
        /// </summary>
        public ISilverNodeModel RootModelNode
        {
            get { return rootModelNode; }
            set
            {
                if (rootModelNode == value) return;
                rootModelNode = value;
                if (rootNode != null)
                {
                    rootNode.Dispose();
                    rootNode = null;
                    this.Content = null;
                }
                if (rootModelNode != null)
                {
                    rootNode = new SilverNode(rootModelNode, this);
                    Content = rootNode;
                    rootNode.ApplyTemplate();
                    rootNode.Expanded = true;
                }
                // Selected nodes belong to the old tree, so they are dropped, and listeners get a
                // null node only when something was actually selected.
                if (selectedNodes != null && selectedNodes.Length > 0)
                {
                    ClearSelectedNodes();
                    OnSelectedNodeChanged(null);
                }
            }
        }

        public SilverNode RootNode
        {
            get { return rootNode; }
        }

        /// <summary>
        /// Points arrive in the node's coordinates and are converted to the tree's. If a different
        /// node starts dragging, the previous drag ends with zero points and the new one starts
        /// with a zero current point. Each call then raises DragMove, so the first call for node A
        /// raises DragStart followed by DragMove.
        /// </summary>
        internal void NodeDrag(SilverNode node, Point startLocation, Point currentLocation)
        {
            startLocation= node.TransformToVisual(this).Transform(startLocation);
            currentLocation = node.TransformToVisual(this).Transform(currentLocation);
            if (currentDrag != node)
            {
                if (currentDrag != null)
                {
                    OnDragEnd(currentDrag, new Point(0,0), new Point(0,0));
                    currentDrag = node;
                }
                currentDrag = node;
                OnDragStart(currentDrag, startLocation, new Point(0,0));
            }
            OnDragMove(currentDrag,startLocation,currentLocation);
        }

        /// <summary>
        /// An end reported by a node that is not the current drag is ignored, so a stale end cannot
        /// close another node's drag.
        /// </summary>
        internal void NodeDragEnd(SilverNode node, Point startLocation, Point currentLocation)
        {
            if (currentDrag != node) return;
            startLocation = node.TransformToVisual(this).Transform(startLocation);
            currentLocation = node.TransformToVisual(this).Transform(currentLocation);
            OnDragEnd(currentDrag, startLocation, currentLocation);
            currentDrag = null;
        }

        public event SilverTreeDragEventHandler DragStart;
        public event SilverTreeDragEventHandler DragMove;
        public event SilverTreeDragEventHandler DragEnd;

        private SilverNode currentDrag;

        private void OnDragStart(SilverNode node,Point startLocation, Point currentLocation)
        {
            if (DragStart != null)
                DragStart(this,new SilverTreeDragEventArgs(){Tree = this,Node = node,StartLocation =  startLocation,CurrentLocation =  currentLocation});
        }
        private void OnDragMove(SilverNode node, Point startLocation, Point currentLocation)
        {
            if (DragMove != null)
                DragMove(this, new SilverTreeDragEventArgs() { Tree = this, Node = node, StartLocation = startLocation, CurrentLocation = currentLocation });
        }
        private void OnDragEnd(SilverNode node, Point startLocation, Point currentLocation)
        {
            if (DragEnd != null)
                DragEnd(this, new SilverTreeDragEventArgs() { Tree = this, Node = node, StartLocation = startLocation, CurrentLocation = currentLocation });
        }

        /// <summary>
        /// ScrollIntoView runs twice with a layout pass between, so the second call measures
        /// against refreshed positions.
        /// </summary>
        public void ScrollNodeIntoView(SilverNode node)
        {
            if (scrollViewer != null)
            {
                scrollViewer.ScrollIntoView(node);
                scrollViewer.UpdateLayout();
                scrollViewer.ScrollIntoView(node);
            }
        }

        /// <summary>
        /// Example: viewport 300, offset 40, node at Y 250 with height 100 reaches 350, so the
        /// offset becomes 40+250+100-300=90 and the node's bottom lines up with the viewport's. A
        /// 400-high node, or one above the top at Y -30, instead adds nodeY, which aligns its top.
        /// </summary>
        internal void ScrollNodeAfterExpand(SilverNode node)
        {
            if (scrollViewer == null) return;
            GeneralTransform transform = node.TransformToVisual(scrollViewer);
            Point position = transform.Transform(new Point(0,0));
            double nodeY = position.Y;
            if(nodeY < 0 || nodeY+node.ActualHeight > scrollViewer.ViewportHeight)
            {
                double offset = scrollViewer.VerticalOffset;
                if (nodeY > 0 && node.ActualHeight < scrollViewer.ViewportHeight)
                {
                    //if the node is not the size of the entire viewport scroll until the entire thing is in view
                    offset += nodeY + node.ActualHeight - scrollViewer.ViewportHeight;
                }
                else
                {
                    //if the node is larger than the viewport scroll until the beginning is on top of the viewport
                    offset += nodeY;
                }
                if (scrollViewer.VerticalOffset != offset)
                {
                    scrollViewer.ScrollToVerticalOffset(offset);
                }
            }
        }


        /// <summary>
        /// Returns how far the node's right edge passes the viewport's right edge as a negative
        /// number, or 0 when it fits. Example: offset 0, viewport width 200, node X 150 and width
        /// 100 give 200-250 = -50.
        /// </summary>
        internal double GetNodeRightOffsetForContextMenu(SilverNode node)
        {
            GlobalRectangle rect = new GlobalRectangle(node);
            Rect position = rect.GetRect(scrollViewer);
            double viewPortRightOffset = scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth;
            double nodeRightOffset = scrollViewer.HorizontalOffset + position.X + position.Width;
            return viewPortRightOffset < nodeRightOffset ? viewPortRightOffset - nodeRightOffset : 0;
        }
        
        /// <summary>
        /// The flag is set before the null and selectability checks, so the finally block always
        /// clears it and any deferred double-click fires even when nothing gets selected.
        /// </summary>
        internal void SelectNode(SilverNode node)
        {
            if (selectionInProgress || SelectionMode == SilverTreeSelectionMode.None) return;
            selectionInProgress = true;
            try
            {
                if (node == null) return;
                if (!node.IsSelectable) return;
                if (selectedNodes == null) selectedNodes = new SilverNode[0];
                ISilverNodeModel md = node.NodeData as ISilverNodeModel;
                // Imperative selection applies to checkbox nodes or MultipleImperative mode:
                // clicking an already selected node unselects it. In that case SelectedNodeChanged
                // is not raised.
                bool imperative = (md != null && md.ShowCheckBox) || SelectionMode == SilverTreeSelectionMode.MultipleImperative;
                

                if (selectedNodes.Contains(node))
                {
                    if (imperative) UnselectNode(node);
                    return;
                }
                // Only non-imperative Single mode replaces the selection; other modes append, so
                // SelectedNode stays the earliest still-selected node.
                if (!imperative && SelectionMode == SilverTreeSelectionMode.Single) ClearSelectedNodes();
                List<SilverNode> ns = new List<SilverNode>(selectedNodes ?? new SilverNode[0]);
                ns.Add(node);
                node.Selected = true;
                // Expands every ancestor so that a node selected from code becomes visible.
                for (SilverNode current = node.ParentNode; current != null; current = current.ParentNode)
                {
                    current.Expanded = true;
                }
                selectedNodes = ns.ToArray();
                OnSelectedNodeChanged(node);
            }
            finally
            {
                selectionInProgress = false;
                if (shouldRaiseDoubleClick) RaiseDoubleClick();
            }
        }

        /// <summary>
        /// Rebuilds the array without the node and calls the node's own UnselectNode for each
        /// match, so any duplicates are removed as well. It raises no event.
        /// </summary>
        internal void UnselectNode(SilverNode node)
        {
            if (selectedNodes == null) return;
            List<SilverNode> ns = new List<SilverNode>();
            for (int i = 0; i < selectedNodes.Length; i++)
            {
                SilverNode current = selectedNodes[i];
                if (current != node)
                {
                    ns.Add(current);
                    continue;
                }
                current.UnselectNode();
            }
            selectedNodes = ns.ToArray();
        }

        /// <summary>
        /// The setter clears first, so assigning null leaves an empty selection without raising
        /// SelectedNodeChanged. With SelectionMode None it still clears the selection.
        /// </summary>
        public SilverNode SelectedNode
        {
            get { return selectedNodes != null && selectedNodes.Length > 0 ? selectedNodes[0] : null; }
            set
            {
                ClearSelectedNodes();
                SelectNode(value);
            }
        }


        public SilverNode[] SelectedNodes
        {
            // Never returns null, even before the first selection.
            get { return selectedNodes ?? new SilverNode[0]; }
        }

        private SilverNode[] selectedNodes;

        private void ClearSelectedNodes()
        {
            if (selectedNodes != null && selectedNodes.Length > 0)
            {
                // Iterates a snapshot, because each UnselectNode call replaces selectedNodes.
                foreach (SilverNode node in new List<SilverNode>(selectedNodes))
                {
                    UnselectNode(node);
                }
            }
            selectedNodes = new SilverNode[0];
        }

        private void OnSelectedNodeChanged(SilverNode node)
        {
            if (SelectedNodeChanged != null)
                SelectedNodeChanged(this,new SilverTreeNodeEventArgs(){Tree = this,Node = node});
        }

        internal void OnNodeClicked(SilverNode node)
        {
            NodeClicked.RaiseEvent(this, new SilverTreeNodeEventArgs() { Tree = this, Node = node });
        }


        public event SilverTreeNodeEventHandler TreeNodeAdded;
        public event SilverTreeNodeEventHandler TreeNodeRemoved;

        /// <summary>
        /// Listeners see the removal while the node may still be selected; it is then dropped from
        /// the selection without a SelectedNodeChanged event.
        /// </summary>
        internal void NodeRemoved(SilverNode node)
        {
            if (TreeNodeRemoved != null) TreeNodeRemoved(this, new SilverTreeNodeEventArgs() { Tree = this, Node = node });
            if (selectedNodes != null && selectedNodes.Contains(node))
            {
                UnselectNode(node);
            }
        }

        internal void NodeAdded(SilverNode node)
        {
            if(TreeNodeAdded != null) TreeNodeAdded(this, new SilverTreeNodeEventArgs() { Tree = this, Node = node });
            // Goes through the SelectedNode setter, so the new node replaces the whole selection
            // in every mode.
            if (AutoSelectNewNodes) SelectedNode = node;
        }

        public bool AutoSelectNewNodes { get; set; }

        /// <summary>
        /// Level order from the root, so of two matches the one nearer the root is returned. The
        /// NodeData of each visited node is cast to ISilverNodeModel.
        /// </summary>
        public SilverNode FindNode(Predicate<ISilverNodeModel> filter)
        {
            if (rootNode == null) return null;
            Queue<SilverNode> toDo = new Queue<SilverNode>();
            toDo.Enqueue(rootNode);
            while (toDo.Count > 0)
            {
                SilverNode ui = toDo.Dequeue();
                if (filter((ISilverNodeModel) ui.NodeData))
                    return ui;
                SilverNode[] childNodes = ui.ChildNodes;
                if (childNodes != null && childNodes.Length > 0)
                {
                    foreach (var childUi in childNodes)
                    {
                        toDo.Enqueue(childUi);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Lazy: each node's ChildNodes is read when that node is dequeued. Changes made while
        /// enumerating, such as expanding a node, therefore affect what is visited next.
        /// </summary>
        private IEnumerable<SilverNode> EnumerateNodes()
        {
            if (rootNode == null) yield break;
            Queue<SilverNode> toDo = new Queue<SilverNode>();
            toDo.Enqueue(rootNode);
            while (toDo.Count > 0)
            {
                SilverNode ui = toDo.Dequeue();
                yield return ui;
                SilverNode[] childNodes = ui.ChildNodes;
                if (childNodes != null && childNodes.Length > 0)
                {
                    foreach (var childUi in childNodes)
                    {
                        toDo.Enqueue(childUi);
                    }
                }
            }
        }

        /// <summary>
        /// Only nodes with children are expanded, and leaves are collapsed. AutoExpandNewNodes is
        /// then switched on for later nodes; CollapseAll does not switch it back off.
        /// </summary>
        public void ExpandAll()
        {
            foreach (SilverNode node in EnumerateNodes())
            {
                SilverNode[] children = node.ChildNodes;
                node.Expanded = (children != null && children.Length > 0);
            }
            AutoExpandNewNodes = true;
        }

        public void CollapseAll()
        {
            foreach (SilverNode node in EnumerateNodes())
            {
                node.Expanded = false;
            }
        }


        public bool AutoExpandNewNodes { get; set; }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Mouse-ups already handled by a child are ignored. An unhandled one either opens the
            // window or, if the timer is still running, counts as the second click.
            if (!e.Handled)
            {
                if (!doubleClickTimer.IsEnabled)
                {
                    doubleClickTimer.Start();
                }
                else
                {
                    doubleClickTimer.Stop();
                    // A selection is still running from this click, so the double-click waits for
                    // SelectNode's finally block to act on the new SelectedNode.
                    if (selectionInProgress) shouldRaiseDoubleClick = true;
                    else RaiseDoubleClick();
                }
            }
        }

        private void OnDoubleClickTimerTick(object sender, EventArgs e)
        {
            doubleClickTimer.Stop();
        }

        /// <summary>
        /// The local flag is true when the default action should run: either there are no handlers,
        /// or no handler set PreventDefaultBehaviour. The default action toggles the expansion of
        /// SelectedNode.
        /// </summary>
        private void RaiseDoubleClick()
        {
            shouldRaiseDoubleClick = false;
            bool preventDefaultBehaviour = true;
            if (DoubleClicked != null)
            {
                SilverTreeDoubleClickEventArgs e = new SilverTreeDoubleClickEventArgs();
                DoubleClicked(this, e);
                preventDefaultBehaviour = !e.PreventDefaultBehaviour;
            }
            if (preventDefaultBehaviour && SelectedNode != null)
            {
                SelectedNode.Expanded = !SelectedNode.Expanded;
            }
        }

        ~SilverTree()
        {
            // The finalizer passes false, and Dispose(bool) returns at once for false, so
            // finalization releases nothing.
            Dispose(false);
        }
        public void Dispose()
        {
            // Dispose(true) is handed to SilverDispatcher.Send before finalization is suppressed.
            SilverDispatcher.Send<bool>(Dispose,true);

            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The timer is stopped first, then the model's children and the model itself are disposed
        /// if they implement IDisposable. Setting RootModelNode to null then disposes the root
        /// visual and clears the selection through its setter.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (!isDisposing) return;
            if (doubleClickTimer != null)
            {
                doubleClickTimer.Stop();
                doubleClickTimer = null;
            }
            if (rootModelNode != null)
            {
                if (rootModelNode.Children != null && rootModelNode.Children is IDisposable) ((IDisposable)rootModelNode.Children).Dispose();
                if (rootModelNode is IDisposable) ((IDisposable) rootModelNode).Dispose();
                RootModelNode = null;
            }
        }
    }
}
