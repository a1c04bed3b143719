/*
 * Defines event data that describes which tags were added or removed, and a templated picker that
 * lists tags in a tree so one can be chosen for an owning CompactTagsView. The picker builds a
 * RootNodeModel once. Its async model runs a loader against the tagging service off the caller's
 * thread, then fills the tree with NodeModel entries through the dispatcher. Selection is restored
 * after both the model has initialized and the tree has loaded. Clicking a tag, or pressing Enter
 * on a leaf, adds it to the owner when absent, refocuses the owner's text box and closes the
 * drop-down; arrow keys move the selection and Escape closes the drop-down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TorveNor.ServiceLayer.Services.Tagging;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using TorveNor.ServiceLayer;
using TorveNor.SL;
using NorbeTix.UI.Themes;
using NorbeTix.UI.LocalServices;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Carries the tag lists from before and after a change and derives their difference; either
    /// array may be null and is then treated as empty.
    /// </summary>
    public sealed class CompactTagsViewEventArgs : EventArgs
    {

        public string[] OldTags 
        { 
            get; 
            private set; 
        }

        public string[] NewTags
        {
            get;
            private set;
        }

        internal CompactTagsViewEventArgs(string[] oldTags, string[] newTags)
        {
            OldTags = oldTags;
            NewTags = newTags;
        }

        /// <summary>
        /// Old tags with no case-insensitive match among the new ones; null entries are skipped and
        /// duplicates kept. Example: old {"a","B"} and new {"b","c"} give {"a"}, because "B"
        /// matches "b".
        /// </summary>
        public string[] RemovedTags
        {
            get
            {
                return (this.OldTags ?? new string[0])
                        .Where(o =>
                            o != null
                            && (NewTags ?? new string[0])
                            .Contains(o, StringComparer.OrdinalIgnoreCase) == false
                        )
                        .ToArray();
            }
        }
        /// <summary>
        /// Mirror of RemovedTags: with the same example, old {"a","B"} and new {"b","c"}, it yields
        /// {"c"}.
        /// </summary>
        public string[] AddedTags
        {
            get
            {
                return (this.NewTags ?? new string[0])
                        .Where(n =>
                            n != null
                            && (this.OldTags ?? new string[0])
                            .Contains(n, StringComparer.OrdinalIgnoreCase) == false
                        )
                        .ToArray();
            }
        }

        
    }


    public sealed class CompactTagDataViewEventArgs: EventArgs
    {

    }


    /// <summary>
    /// Tree-based picker whose PART_Tree template part lists categories and tags. Owner must be set
    /// before the template is applied, because building the model reads Owner.EntityTypeName.
    /// </summary>
    public class TagSelectorDialog : ContentControl
    {
        private SilverTree tree;

        private RootNodeModel rootNodeModel;

        private bool showAllTags;

        public bool ShowAllTags
        {
            get { return showAllTags; }
            set { showAllTags = value; }
        }

        private CompactTagsView owner;

        public CompactTagsView Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        private string restrictByEntityName;

        public string RestrictByEntityName
        {
            get { return restrictByEntityName; }
            set { restrictByEntityName = value; }
        }
        

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // Detaches handlers from a tree taken from an earlier template, so that tree no longer
            // drives this control.
            if (tree != null)
                this.ResetTree();
            // The direct cast throws if the part exists with another type; a missing part leaves
            // tree null, and then nothing is wired.
            tree = (SilverTree)GetTemplateChild("PART_Tree");
            if (tree != null)
                this.InitializeTree();
        }

        private void InitializeTree()
        {
            this.EnsureModel();
            // Selection needs both the data and the visual tree. If the data is already loaded,
            // only Loaded is awaited; otherwise the model's Initialized is awaited first, and
            // Loaded is subscribed from there.
            if (rootNodeModel.Model.IsInitialized)
                tree.Loaded += OnTreeLoaded;
            else
                rootNodeModel.Model.Initialized += OnTreeModelInitialized;

            tree.RootModelNode = rootNodeModel;

            tree.SelectedNodeChanged += OnTreeSelectionChanged;
            tree.DoubleClicked += OnTreeDoubleClick;
            tree.NodeClicked += OnTreeNodeClicked;
            tree.KeyUp += OnTreeKeyUp;
        }


        /// <summary>
        /// Builds the root model only once; later changes to ShowAllTags or RestrictByEntityName do
        /// not affect a model that already exists.
        /// </summary>
        internal void EnsureModel()
        {
            if (rootNodeModel == null)
            {
                rootNodeModel = new RootNodeModel(this.Owner.EntityTypeName, this.RestrictByEntityName, this.ShowAllTags);
            }
        }


        private void OnTreeModelInitialized(object sender, EventArgs e)
        {
            // One-shot handler: it unsubscribes itself so a later Initialized does not attach a
            // second Loaded handler.
            if (sender is ISilverTreeAsyncModel)
                ((ISilverTreeAsyncModel)sender).Initialized -= OnTreeModelInitialized;
            tree.Loaded += OnTreeLoaded;
        }

        private void OnTreeLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so the selection is restored once rather than on every later
            // Loaded.
            tree.Loaded -= OnTreeLoaded;          
            this.EnsureSelection();
        }


        /// <summary>
        /// Predicate handed to FindNode to locate the node to select; data that is not a NodeModel
        /// is rejected.
        /// </summary>
        private bool IsCurrentNode(ISilverNodeModel node)
        {
            NodeModel currentNode = node as NodeModel;
            if (currentNode == null)  
                return false;
            
            return false;
        }

        /// <summary>
        /// Returns quietly until the model is built and loaded and the template has supplied the
        /// tree.
        /// </summary>
        internal void EnsureSelection()
        {
            if (rootNodeModel == null)
                return;
            
            if (rootNodeModel.Model.IsInitialized == false)
                return;

            if (tree == null)
                return;
            
            SilverNode node = tree.FindNode(IsCurrentNode);
            if (node == null)
                return;
            
            tree.SelectedNode = node;
            // Expands collapsed ancestors from the node upward, stopping at the first one already
            // expanded, so the node is visible before it is scrolled into view.
            while (node.ParentNode != null && node.ParentNode.Expanded == false)
            {
                node = node.ParentNode;
                node.Expanded = true;
            }
            tree.ScrollNodeIntoView(tree.SelectedNode);
        }

        /// <summary>
        /// Guarded like EnsureSelection. It focuses the tree so keyboard navigation applies there,
        /// then expands and selects the first node found under the root.
        /// </summary>
        internal void SelectFirstNode()
        {

            if (this.rootNodeModel == null)
                return;

            if (this.rootNodeModel.Model.IsInitialized == false)
                return;

            if (this.tree == null)
                return;

            this.tree.Focus();
            
            var node = this.tree.RootNode.FindFirstChild<SilverNode>();
            if (node != null) 
            {
                node.Expanded = true;
                tree.SelectedNode = node;
            }
        }

        /// <summary>
        /// Adds the selected tag to the owner; categories and nodes whose children are still
        /// loading are refused by IsAValidNodeSelected.
        /// </summary>
        internal void ConfirmNodeSelection()
        {
            if (this.IsAValidNodeSelected(this.tree) == false)
                return;

            ISilverNodeModel selectedNodeModel = (ISilverNodeModel)this.tree.SelectedNode.NodeData;
            if (selectedNodeModel == null)
                return;

            // The cast holds because IsAValidNodeSelected has already cast the same data to
            // NodeModel.
            NodeModel tag = (NodeModel)selectedNodeModel;            
            // A label the owner already has is ignored and the drop-down stays open. Otherwise the
            // tag is added by id and label, focus returns to the text box and the drop-down
            // closes.
            if (!this.Owner.GetCurrentTags().Contains(tag.Label))
            {  
                this.Owner.AddTag(tag.Id, tag.Label);
                this.Owner.SetFocusToTextBox();
                this.Owner.CloseDropDown();
            }      

                
        }


        /// <summary>
        /// Counterpart to the handler wiring in InitializeTree; clearing RootModelNode detaches the
        /// model from the old tree.
        /// </summary>
        private void ResetTree()
        {
            tree.DoubleClicked -= OnTreeDoubleClick;
            tree.NodeClicked -= OnTreeNodeClicked;
            tree.KeyUp -= OnTreeKeyUp;
            tree.SelectedNodeChanged -= OnTreeSelectionChanged;            
            tree.RootModelNode = null;
        }

      
        private void OnTreeDoubleClick(object sender, EventArgs e)
        {            
            // Double-click toggles expansion only for nodes that are not selectable tags, since a
            // single click already confirms a tag.
            if (!IsAValidNodeSelected(tree) && tree.SelectedNode != null)
            {
                tree.SelectedNode.Expanded = !tree.SelectedNode.Expanded;
            }
        }


        private void OnTreeNodeClicked(object sender, SilverTreeNodeEventArgs args)
        {
            this.ConfirmNodeSelection();
        }

        /// <summary>
        /// Acts on key release unless another handler has marked the key handled: Up and Down move
        /// the selection, Escape closes the drop-down and Enter confirms.
        /// </summary>
        private void OnTreeKeyUp(object sender, KeyEventArgs e)
        {
            if (!e.Handled)
            {
                SilverTree tree = sender as SilverTree;
                if (tree != null)
                {
                    SilverNode selectedNode = tree.SelectedNode;
                    if (e.Key == Key.Down && selectedNode != null)
                    {
                        if (selectedNode.HasChildren) //if the node has children, select the first child
                        {
                            // The node is expanded before its child is selected, so the child is
                            // shown.
                            selectedNode.Expanded = true;
                            tree.SelectedNode = selectedNode.ChildNodes[0];
                        }
                        else  //if the node doesn't have children but it's not  the last node in the tree
                        {
                            SilverNode parent = selectedNode.ParentNode;
                            if (parent != null)
                            {
                                if (selectedNode.IsLastSibling)  //if it's at the end of this sibling chain, go the the top of next sibling chain
                                {
                                    // Climbs only one level. The last child of a parent at sibling
                                    // index 2 moves to the grandparent's child at index 3; if the
                                    // parent is itself the last sibling, the selection stays put.
                                    int parentIndex = parent.SiblingIndex;
                                    SilverNode grandparent = parent.ParentNode;
                                    if (grandparent != null && !parent.IsLastSibling)
                                    {
                                        SilverNode newSelection = grandparent.ChildNodes[parentIndex + 1];
                                        if (newSelection != null)
                                        {
                                            newSelection.Expanded = true;
                                            tree.SelectedNode = newSelection;
                                        }
                                    }
                                }
                                else  //select next sibling
                                {
                                    int myIndex = selectedNode.SiblingIndex;
                                    tree.SelectedNode = parent.ChildNodes[myIndex + 1];
                                }

                            }
                        }
                    }
                    else if (e.Key == Key.Up && selectedNode != null)
                    {
                        // Up goes to the previous sibling itself, not into that sibling's expanded
                        // children, and from a first child it goes to the parent.
                        SilverNode parent = selectedNode.ParentNode;
                        if (parent != null)
                        {
                            if (!selectedNode.IsFirstSibling)  //select previous sibling
                            {
                                int myIndex = selectedNode.SiblingIndex;
                                tree.SelectedNode = parent.ChildNodes[myIndex - 1];
                            }
                            else //select parent
                            {
                                tree.SelectedNode = parent;
                            }
                        }
                    }
                    // Scrolls after every key, so the selection stays in view even when it did not
                    // move.
                    tree.ScrollNodeIntoView(tree.SelectedNode);
                    if (e.Key == Key.Escape)
                    {
                        this.Owner.CloseDropDown();
                        this.Owner.SetFocusToTextBox();
                    }
                    else if (e.Key == Key.Enter)
                    {
                        // selectedNode was read before any move, which for Enter is the current
                        // selection. Only leaves are confirmed, and ConfirmNodeSelection still
                        // checks that the node is a tag.
                        if (selectedNode != null && selectedNode.IsLeaf)
                        {                            
                            this.ConfirmNodeSelection();
                            Owner.SetFocusToTextBox();
                        }
                    }
                }
            }
        }


        private void OnTreeSelectionChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if (!IsAValidNodeSelected(tree))
                return;

            if (args.NodeModel != null && args.NodeModel is NodeModel)
            {
                
            }            
        }

        /// <summary>
        /// A node counts only when its data is a NodeModel marked as a tag and any async children
        /// have finished loading; the final cast assumes NodeData is a NodeModel.
        /// </summary>
        private bool IsAValidNodeSelected(SilverTree tree)
        {
            if (tree.SelectedNode == null)
                return false;
            if (tree.SelectedNode.NodeData == null)
                return false;

            var entityNodeModel = (ISilverNodeModel)tree.SelectedNode.NodeData;
            if (entityNodeModel == null)
                return false;
     
            if (entityNodeModel.Children != null)
            {
                var asyncModel = entityNodeModel.Children as ISilverTreeAsyncModel;
                //if the children haven't been populated, then the current Node Model is not the one we are looking for
                if (asyncModel != null && !asyncModel.IsInitialized)
                    return false;               
            }
            return ((NodeModel)entityNodeModel).IsTag;
        }


        /// <summary>
        /// List-backed model; Nodes returns a fresh array on each call, so callers cannot change
        /// the list through it.
        /// </summary>
        public class TreeModel : ISilverTreeModel
        {
            public ISilverNodeModel[] Nodes
            {
                get 
                {
                    return nodes.ToArray();
                }
            }

            /// <summary>
            /// Adds without raising NodeAdded; used while nodes are being built, before listeners
            /// are told the set is ready.
            /// </summary>
            public void AddNode(ISilverNodeModel node)
            {
                this.nodes.Add(node);
            }

            public event SilverTreeModelEventHandler NodeAdded;


            /// <summary>
            /// Adds the node and raises NodeAdded with its index, which is the count minus one: the
            /// third node reports index 2.
            /// </summary>
            internal void InternalAddNode(ISilverNodeModel node)
            {
                this.nodes.Add(node);
                if (this.NodeAdded != null)
                    this.NodeAdded(this, new SilverTreeModelEventArgs(node, this.nodes.Count - 1));
            }

            public event SilverTreeModelEventHandler NodeRemoved;


            internal void InternalRemoveNodeAt(int index)
            {
                // Out-of-range indexes, including any index on an empty list, are ignored and
                // NodeRemoved is not raised.
                if (index < 0 || index > this.nodes.Count - 1)
                    return;
                ISilverNodeModel removedNode = this.nodes[index];
                this.nodes.RemoveAt(index);
                if (this.NodeRemoved != null)
                    this.NodeRemoved(this, new SilverTreeModelEventArgs(removedNode, index));
            }
            
            protected List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
        }

        /// <summary>
        /// Model whose nodes come from Loader, run off the caller's thread; the result is kept in
        /// treeData until FillTree turns it into nodes.
        /// </summary>
        private class AsyncTreeModel : TreeModel, ISilverTreeAsyncModel
        {
            private bool isInitialized;
            private TagForTree[] treeData;

            public bool IsBusy { get; private set; }


            internal TagForTree Element { get; set; }

            internal string OwnerEntityTypeName { get; set; }

            internal Func<TagForTree[]> Loader;

            /// <summary>
            /// Checks run in order. A finished model returns; a model with no Loader has nothing to
            /// fetch and is marked initialized at once, which raises Initialized; a load in
            /// progress is not restarted.
            /// </summary>
            public void Initialize()
            {
                if (this.IsInitialized)
                    return;
                if (this.Loader == null)
                {
                    this.IsInitialized = true;
                    return;
                }
                if (this.IsBusy)
                    return;

                // Either path runs Load away from the caller's thread and reaches OnLoadCompleted
                // with the outcome.
                var threadpool = LocalServicesHelper.ThreadPool;
                if (threadpool != null)
                {
                    threadpool.RunAsync(Load, this.OnLoadCompleted);
                }
                else
                {
                    SilverDispatcher.StartThread(InitializeAsync);
                }

            }

            public event EventHandler Initialized;


            public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;


            /// <summary>
            /// The setter raises Initialized on every assignment, whatever the value; Initialize
            /// and FillTree only ever assign true.
            /// </summary>
            public bool IsInitialized 
            {
                get 
                {
                    return isInitialized;
                }
                set 
                {
                    this.isInitialized = value;
                    if (this.Initialized != null)
                        this.Initialized(this, EventArgs.Empty);
                }
            }

            private void Load()
            {                
                // IsBusy is set here on the worker thread and cleared in OnLoadCompleted.
                this.IsBusy = true;
                this.treeData = this.Loader();
            }

            /// <summary>
            /// On success, FillTree is handed to SilverDispatcher.Send rather than run here,
            /// because this method can be reached from the worker thread through InitializeAsync.
            /// </summary>
            private void OnLoadCompleted(System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                // IsBusy is cleared before the outcome is reported, so after a failed load, when
                // IsInitialized is still false, a new call to Initialize starts the load again.
                this.IsBusy = false;

                // If an error occurs, InitializeError is raised when subscribed and FillTree does
                // not run.
                if (e.Error != null)
                {
                    if (this.InitializeError != null)
                        this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(e.Error));
                }
                else
                    SilverDispatcher.Send(this.FillTree);
            }
           

            /// <summary>
            /// Fallback when no local thread pool is available. It runs Load and packs the outcome
            /// into RunWorkerCompletedEventArgs itself, so errors reach the same OnLoadCompleted
            /// path.
            /// </summary>
            private void InitializeAsync()            
            {
                System.ComponentModel.RunWorkerCompletedEventArgs completedArgs = null;
                try
                {
                    this.Load();
                    completedArgs = new System.ComponentModel.RunWorkerCompletedEventArgs(this, null, false);

                }
                catch (Exception ex)
                {
                    completedArgs = new System.ComponentModel.RunWorkerCompletedEventArgs(this, ex, false);
                }
                finally
                {
                    // Placed in finally so IsBusy is cleared and the outcome reported whether or
                    // not Load threw.
                    this.OnLoadCompleted(completedArgs);
                }
            }


            /// <summary>
            /// Data at the root level, where there is no Element, becomes fully built NodeModels.
            /// Under an Element, non-tag nodes get async child models.
            /// </summary>
            private void FillTree()
            {
                if (this.Element == null)
                {
                    foreach (TagForTree node in this.treeData)
                    {
                        AddNode(new NodeModel(node, false));
                    }
                }
                else
                {
                    foreach (TagForTree node in this.treeData)
                    {
                        NodeModel newNode = new NodeModel(node, true);
                        AddNode(newNode);
                    }
                }
                // Nodes were added without NodeAdded; setting IsInitialized raises Initialized,
                // which tells listeners such as the dialog that the whole set is ready.
                this.IsInitialized = true;
            }
        }

        /// <summary>
        /// Invisible root whose async model loads the top-level entries, using the settings
        /// captured in the constructor.
        /// </summary>
        private class RootNodeModel : SilverNodeModelBase<AsyncTreeModel>
        {
            private string ownerEntityTypeName
            {
                get;
                set;
            }

            private bool showAllTags;
            private string restrictByEntityName;

            public RootNodeModel(string ownerEntityTypeName, string restrictByEntityName, bool showAllTags) : base(new AsyncTreeModel())
            {
                this.Model.OwnerEntityTypeName = this.ownerEntityTypeName = ownerEntityTypeName;
                this.showAllTags = showAllTags;
                this.restrictByEntityName = restrictByEntityName;
                // The loader is only stored here; the service query runs when Initialize is called
                // on the model.
                this.Model.Loader = this.LoadRootNodes;
            }

            public TagForTree[] LoadRootNodes()
            {
                return NodeLoader.LoadRootNodes(ownerEntityTypeName, restrictByEntityName, showAllTags);
            }
            
        }

        public class NodeModel : ISilverNodeModel
        {
            protected TreeModel children;

            private TagForTree data;

            

            /// <summary>
            /// Non-tag elements built with isAsync get an AsyncTreeModel holding the element, while
            /// tags and non-async nodes get a plain TreeModel. Children from element.Children are
            /// built recursively with the same flag and linked back through ParentNode. A null
            /// element throws on element.IsTag.
            /// </summary>
            public NodeModel(TagForTree element, bool isAsync = true)
            {
                if (isAsync && !element.IsTag) //if we don't know yet
                {
                    children = new AsyncTreeModel() { Element = element };
                }
                else
                {
                    children = new TreeModel();
                }
                this.Data = element;
                if (element.IsTag)
                {                    
                    // Only tag nodes get the themed document icon; all other nodes keep a null
                    // ImageURI.
                    this.imageUri = ThemeManager.Instance.GetThemedImageByKey("IconDocument");
                }
                foreach (TagForTree child in (element.Children ?? new TagForTree[0]))
                {
                    this.AddChildren(child, isAsync);
                }
            }

            public TagForTree Data
            {
                get { return data; }
                private set { data = value; }
            }

            public System.Windows.Style Style
            {
                get { return null; }
            }

            public System.Windows.Style LeafStyle
            {
                get { return null; }
            }

            public string StyleThemeKey
            {
                get { return string.Empty; }
            }

            public string LeafStyleThemeKey
            {
                get { return string.Empty; }
            }

            private string imageUri;
            public string ImageURI
            {
                get 
                {
                    return imageUri;                
                }
            }

            public string NodeIconStyleKey
            {
                get { return string.Empty; }
            }

            public bool ShowCheckBox
            {
                get { return false; }
            }

            /// <summary>
            /// Id and Label are null when no data has been set.
            /// </summary>
            public string Id
            {
                get { return this.Data == null ? null : this.Data.Id; }
            }

            public string Label
            {
                get { return this.Data == null ? null : this.Data.Name; }
            }

            public bool IsTag
            {
                get { return this.Data != null && this.Data.IsTag == true; }
            }

            private ISilverNodeModel parentNode;

            public ISilverNodeModel ParentNode
            {
                get { return parentNode; }
                set { parentNode = value; }
            }

            public ISilverTreeModel Children
            {
                get 
                {
                    return children;
                }
            }

            /// <summary>
            /// ParentNode is set before the child is added, so the child can reach its parent as
            /// soon as it is in the list.
            /// </summary>
            public void AddChildren(TagForTree element, bool isAsync)
            {
                NodeModel child = new NodeModel(element, isAsync);
                child.ParentNode = this;
                children.AddNode(child);
            }
            public bool IsSelectable
            {
                get 
                { 
                    return true;
                }
            }
        }

        private static class NodeLoader
        {

            /// <summary>
            /// With showAllTags, every tag is fetched regardless of entity type; otherwise the
            /// service is asked for the categories and tags of ownerEntityTypeName. Both calls pass
            /// the shared service context.
            /// </summary>
            public static TagForTree[] LoadRootNodes(string ownerEntityTypeName, string restrictedType = null, bool showAllTags = false)
            {                
                if (showAllTags)
                {
                    return SilverServices.TaggingService.GetAllTagsForTree(SilverServices.Context);
                }

                return SilverServices.TaggingService.GetCategoriesAndTagsForTree(SilverServices.Context, ownerEntityTypeName);                
            }
            

        }
    }
}
