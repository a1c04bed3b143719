/*
 * Builds a lazily loaded tree of merge fields for a rich-text merge editor. Each
 * MergeEditorNodeModel owns a MergeEditorDataTreeModel as its children, built from the same
 * loader, dotted path, node type and data description. That child model fills its node array only
 * when Initialize runs: it picks a load routine from the node type and path, then raises
 * Initialized or InitializeError. Each loaded child node owns its own unloaded model, so the tree
 * grows one level at a time. Once a view is attached, leaf-like nodes are marked expanded, and
 * Normalize flattens the loaded part of a subtree into its field nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.Timber;
using System.Windows;
using System.Windows.Controls;
using TorveNor.SL;
using TorveNor;
using TorveNor.Design.Text;
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Controls.RichText.Internal
{
	/// <summary>
	/// One node in the merge-field tree; its Children model is created in the constructor and loads
	/// this node's sub-nodes on demand.
	/// </summary>
	public class MergeEditorNodeModel : SilverNodeModelBase<MergeEditorDataTreeModel>, ISilverUINodeModel
	{
        /// <summary>
        /// The view bound in SetView; it is null if the element passed there is not a SilverNode.
        /// </summary>
        private SilverNode uiNode;

        public MergeEditorNodeModel(IMergeDataLoader loader, string path, MergeEditorNodeType nodeType, DataDescription dataDesc = null)
            : base(new MergeEditorDataTreeModel(loader, path, nodeType, dataDesc))
		{
            this.DataLoader = loader;
            this.NodeType = nodeType;
            this.DataField = path;
            this.DataDescription = dataDesc;

            // An empty path marks the root, which keeps no label of its own.
            if (!String.IsNullOrWhiteSpace(path))
            {
                Label = GetLabel(path);
            }
		}

        /// <summary>
        /// Resolves the display text in three steps: a reserved category name is shown unchanged,
        /// then any label the loader supplies, then the cleaned last dotted segment of the path.
        /// </summary>
        private string GetLabel(string path)
        {
            if (IsReservedName(path))
                return path;
            string label = DataLoader.GetLabel(path, DataDescription);
            if (!String.IsNullOrWhiteSpace(label))
                return label;
            // For "Customer.Address" LastIndexOf gives 8, so the segment is "Address"; a path with
            // no dot gives -1 + 1 = 0 and the whole path is used.
            string lastPart = path.Substring(Math.Max(0, path.LastIndexOf('.') + 1));
            return StringUtils.CleanupString(lastPart);
        }

        private bool IsReservedName(string name)
        {
            return MergeEditorDataTreeModel.ReservedNodeNames.Contains(name);
        }

        public IMergeDataLoader DataLoader { get; private set; } // this isn't very good, because we already have the children's loaders
        public string DataField { get; private set; }
        public MergeEditorNodeType NodeType { get; private set; }
        public DataDescription DataDescription { get; private set; } // would be a lot better to have this be in the tree model probably
		
		#region ISilverUINodeModel Members
		
		/// <summary>
		/// Called once the view exists; expansion is deferred to Expand so loader calls can stay
		/// off the UI thread.
		/// </summary>
		public void SetView(UIElement element)
		{
			this.uiNode = element as SilverNode;
			
			Expand(uiNode);
		}
		
		private void Expand(SilverNode node)
		{
			// On the UI thread the method restarts itself on a worker thread, because the
			// DynamicData case calls the loader; only the final property change is sent back to
			// the UI thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread<SilverNode>(Expand, node);
			}
            else
            {
                // The root has an empty DataField, so the switch is skipped and it is never
                // force-expanded.
                var removeNode = false;
                if (!String.IsNullOrEmpty(DataField))
                    switch (NodeType)
                    {
                        case MergeEditorNodeType.Data:
                            // Precedence makes this (!HasChildren()) ?? false: no description
                            // gives null and then false, HasReadableSubElements false gives true,
                            // and true gives false.
                            removeNode = !HasChildren() ?? false;
                            break;
                        case MergeEditorNodeType.Category:
                            removeNode = DataField == MergeEditorDataTreeModel.DATA_NODE_NAME; // always keep the data node, it's a special case, it doesn't have visible properties still has children
                            break;
                        case MergeEditorNodeType.CalculatedData:
                            // Calculated fields are always leaves, since their tree model loads
                            // nothing for this node type.
                            removeNode = true;
                            break;
                        case MergeEditorNodeType.DynamicData:
                            // I bet this will break someday and we'll have to come up with a better solution, but there is no property "CanDataFieldHaveSubFields"
                            IMergeWithDynamicDataLoader dynamicLoader = DataLoader as IMergeWithDynamicDataLoader;
                            // A loader without dynamic support leaves removeNode false; a null
                            // result from LoadDynamicData counts as no sub-items.
                            if (dynamicLoader != null)
                                removeNode = !(dynamicLoader.LoadDynamicData(DataField) ?? new string[] {}).Any();
                            break;
                    }

                // Marking a node with no children as already expanded hides its expander.
                if (removeNode)
                    SilverDispatcher.Send(() => node.Expanded = true); // there is probably a more elegant way to get the node to not have an expander, but setting Expanded is so common, it's a good catch all
            }
		}

        /// <summary>
        /// Tri-state: null means no description is known, so callers cannot tell whether
        /// sub-elements exist.
        /// </summary>
        private bool? HasChildren()
        {
            return DataDescription != null ? (bool?)DataDescription.HasReadableSubElements : (bool?)null;
        }

        /// <summary>
        /// Depth-first search by exact, case-sensitive DataField match, starting with this node.
        /// Only children already loaded are searched, because Nodes is empty until the child model
        /// has initialized.
        /// </summary>
        public bool ContainsNodeWithName(string name, out MergeEditorNodeType nodeType)
        {
            if (string.Equals(DataField, name)) // having to do equals on each individual node is not great
            {
                nodeType = this.NodeType;
                return true;
            }

            MergeEditorDataTreeModel model = Children as MergeEditorDataTreeModel;
            if (model.Nodes != null && model.Nodes.Length > 0)
                foreach (ISilverNodeModel nm in model.Nodes)
                {
                    MergeEditorNodeModel node = nm as MergeEditorNodeModel;
                    if (node != null)
                        if (node.ContainsNodeWithName(name, out nodeType))
                            return true;
                }

            // On a miss the out value is Category, whatever nodes were visited.
            nodeType = MergeEditorNodeType.Category; // we don't have to worry about setting the Description correctly here, because it will guard against Category so it doesn't matter.
            return false;
        }

        string fullLabel; // must be settable because of the Flow Data issue
        /// <summary>
        /// Computed on first read and cached; assigning a value replaces the cache, and assigning
        /// null makes the next read compute it again.
        /// </summary>
        public string FullLabel
        {
            get
            {
                return this.fullLabel ?? (this.fullLabel = GetFullLabel());
            }
            set
            {
                this.fullLabel = value;
            }
        }

        /// <summary>
        /// When the helper splits DataField into a non-empty category, the result is category, a
        /// dot, then Label; for category "Order" and Label "Total" it is "Order.Total". Otherwise
        /// it is just Label.
        /// </summary>
        private string GetFullLabel()
        {
            string category, field;
            if (TextMergeVariableTreeHelper.TryToGetCategoryAndField(this.DataField, out category, out field))
            {
                if (!string.IsNullOrEmpty(category))
                    return category + "." + this.Label;
            }

            return this.Label;
        }

		#endregion
	}

	/// <summary>
	/// The root node: empty path and Category type, so its model loads the top-level categories.
	/// </summary>
	public class RootMergeEditorNodeModel : MergeEditorNodeModel
	{
        public RootMergeEditorNodeModel(IMergeDataLoader loader)
            :base(loader, String.Empty, MergeEditorNodeType.Category)
        {
		}
	}

    // maybe there should be a derived class for this, it's only one extra method on the interface
	public class MergeEditorDataTreeModel : ISilverTreeAsyncModel
	{
        public const string DATA_NODE_NAME = "Data";
        public const string CALCULATED_FIELDS_NODE_NAME = "Calculated Fields";
        public const string FLOW_CONSTANTS_NODE_NAME = "Flow Data";
        public const string SYSTEM_CONSTANTS_NODE_NAME = "System Constants";

        /// <summary>
        /// Names that InitializeAsync and GetLabel treat as fixed categories rather than loader
        /// fields.
        /// </summary>
        public static readonly string[] ReservedNodeNames = { 
                                                                DATA_NODE_NAME, 
                                                                CALCULATED_FIELDS_NODE_NAME, 
                                                                FLOW_CONSTANTS_NODE_NAME, 
                                                                SYSTEM_CONSTANTS_NODE_NAME 
                                                            };

		/// <summary>
		/// Stays null until a load routine assigns it; Normalize reads this field directly, so it
		/// needs a completed load.
		/// </summary>
		ISilverNodeModel[] nodes = null;

		#region ISilverTreeModel Members

		/// <summary>
		/// Returns a new empty array while nothing is loaded, so callers never see null.
		/// </summary>
		public ISilverNodeModel[] Nodes
		{
			get { return nodes ?? new ISilverNodeModel[]{}; }
		}

        private IMergeDataLoader loader;
        string currentPath;
        private MergeEditorNodeType currentNodeType;
        private DataDescription currentDataDescription;

        /// <summary>
        /// Null means never started, false means started but not finished or failed, true means
        /// loaded.
        /// </summary>
        bool? initialized = null;
        public MergeEditorDataTreeModel(IMergeDataLoader loader, string path, MergeEditorNodeType nodeType, DataDescription dataDescription)
        {
            this.loader = loader;
            this.currentPath = path;
            this.currentNodeType = nodeType;
            this.currentDataDescription = dataDescription;
        }

		/// <summary>
		/// Runs at most once: any later call returns at once, even after a failed load.
		/// </summary>
		public void Initialize()
		{
            if (initialized != null)
                return;
            initialized = false;

            // A synchronous loader runs inline; an async one is moved off the UI thread, or runs
            // inline if the caller is already on a worker thread.
            if (!loader.IsLoadingAsync)
                InitializeAsync();
            else if (SilverDispatcher.IsOnUIThread)
			    SilverDispatcher.StartThread(this.InitializeAsync);
            else // we are still doing the initial checks for stuff, but the loader is fine being done in this thread
                InitializeAsync();
		}

        /// <summary>
        /// Chooses the load routine and signals completion; despite its name it runs on whichever
        /// thread Initialize chose.
        /// </summary>
        private void InitializeAsync()
        {
            try
            {
                // For categories the path picks the loader: empty is the root, the two reserved
                // names have their own routines, and any other name is a dynamic category.
                // CalculatedData nodes match no branch and stay empty.
                if (this.currentNodeType == MergeEditorNodeType.Category)
                {
                    switch (this.currentPath)
                    {
                        case "":
                            LoadCategories();
                            break;
                        case DATA_NODE_NAME:
                            LoadData(string.Empty);
                            break;
                        case CALCULATED_FIELDS_NODE_NAME:
                            LoadCalculatedFields();
                            break;
                        default:
                            LoadDynamicData(this.currentPath);
                            break;
                    }
                }
                else if (this.currentNodeType == MergeEditorNodeType.Data || this.currentNodeType == MergeEditorNodeType.DynamicData)
                    LoadData(currentPath);

                // Set before the event fires, so handlers see IsInitialized as true.
                initialized = true;

                if (this.Initialized != null)
                    this.Initialized(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // After an exception initialized stays false, so IsInitialized reports false and
                // Initialize will not retry.
                if (this.InitializeError != null)
                    this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
            }
        }

        /// <summary>
        /// The Data category is always listed; Calculated Fields appears only when the loader
        /// returns at least one calculated item.
        /// </summary>
        private void LoadCategories()
        {
            List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
            nodes.Add(new MergeEditorNodeModel(this.loader, MergeEditorDataTreeModel.DATA_NODE_NAME, MergeEditorNodeType.Category));
            if (this.LoaderHasCalculatedFields)
                nodes.Add(new MergeEditorNodeModel(this.loader, MergeEditorDataTreeModel.CALCULATED_FIELDS_NODE_NAME, MergeEditorNodeType.Category));
            this.nodes = nodes.ToArray();
        }

        /// <summary>
        /// Calls LoadCalculateData just to test for items; LoadCalculatedFields calls it again when
        /// that category is opened.
        /// </summary>
        private bool LoaderHasCalculatedFields
        {
            get
            {
                IMergeWithCalculatedDataLoader dataLoader = this.loader as IMergeWithCalculatedDataLoader;
                if (dataLoader != null)
                {
                    string[] calculatedData = dataLoader.LoadCalculateData();
                    return calculatedData != null && calculatedData.Length > 0;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// With a loader that lacks calculated support, nodes stays null and Nodes reports empty.
        /// </summary>
        private void LoadCalculatedFields()
        {
            IMergeWithCalculatedDataLoader cl = this.loader as IMergeWithCalculatedDataLoader;
            if (cl != null)
            {
                // Items are sorted, blanks dropped, and each becomes a leaf whose path is the bare
                // item name with no prefix.
                this.nodes = (cl.LoadCalculateData() ?? new string[]{})
                            .OrderBy(fx => fx)
                            .Where(item => !string.IsNullOrWhiteSpace(item))
                            .Select(item => (ISilverNodeModel)new MergeEditorNodeModel(loader, item, MergeEditorNodeType.CalculatedData))
                            .ToArray();
            }
        }

        /// <summary>
        /// Lists the fields under dataPath: described data fields first, then dynamic categories,
        /// then dynamic data items.
        /// </summary>
        private void LoadData(string dataPath)
        {
            // Child paths are prefixed with the parent path and a dot: parent "Customer" and child
            // "Address" give "Customer.Address"; the empty top-level path gives plain "Address".
            string buildPath = dataPath ?? string.Empty;
            if (buildPath.Length > 0)
                buildPath += '.';

            List<MergeEditorNodeModel> dataNodes = new List<MergeEditorNodeModel>();
            // The loader is skipped only when the description says there are no readable
            // sub-elements; an unknown (null) description still loads.
            if (!(this.HasChildren() == false && this.HasChildren() != null))
                dataNodes.AddRange(
                    (loader.LoadData(dataPath) ?? new DataDescription[] {})
                        .Where(dd => dd != null && !string.IsNullOrEmpty(dd.Name))
                        .Select(dd => new MergeEditorNodeModel(this.loader, buildPath + dd.Name, MergeEditorNodeType.Data, dd))
                    );

            IMergeWithDynamicDataLoader dynamicLoader = this.loader as IMergeWithDynamicDataLoader;
            if (dynamicLoader != null)
            {
                // A dynamic category whose full path already belongs to a data node added above is
                // dropped, so that field is not listed twice.
                dataNodes.AddRange(
                    (dynamicLoader.LoadDynamicCategories(dataPath) ?? new string[] {})
                        .Where(item =>
                            !string.IsNullOrWhiteSpace(item) &&
                            !dataNodes.Any(node => string.Equals(node.DataField, buildPath + item))) // some data is already in the root category, if we have
                        .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.Category))
                    );
                // Dynamic data items are not checked against the entries above.
                dataNodes.AddRange(
                    (dynamicLoader.LoadDynamicData(dataPath) ?? new string[] {})
                        .Where(item => !string.IsNullOrWhiteSpace(item))
                        .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.DynamicData))
                    );
            }

            // we could probably push the ToArray repsonsibility from MergeEditorDataTreeModel (all usages of this.nodes) to MergeEditorNodeModel
            this.nodes = dataNodes.Select(m => (ISilverNodeModel)m).ToArray();
        }

        private bool? HasChildren()
        {
            return this.currentDataDescription != null ? (bool?)this.currentDataDescription.HasReadableSubElements : (bool?)null;
        }

        /// <summary>
        /// Same path prefixing as LoadData, but only dynamic categories and items are listed and
        /// none are removed as duplicates; a loader without dynamic support leaves an empty array.
        /// </summary>
        private void LoadDynamicData(string dataPath)
        {
            string buildPath = dataPath ?? string.Empty;
            if (buildPath.Length > 0)
                buildPath += '.';

            List<MergeEditorNodeModel> dataNodes = new List<MergeEditorNodeModel>();

            IMergeWithDynamicDataLoader dynamicLoader = this.loader as IMergeWithDynamicDataLoader;
            if (dynamicLoader != null)
            {
                dataNodes.AddRange(
                    (dynamicLoader.LoadDynamicCategories(dataPath) ?? new string[] {})
                        .Where(item => !string.IsNullOrWhiteSpace(item))
                        .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.Category))
                    );
                dataNodes.AddRange(
                    (dynamicLoader.LoadDynamicData(dataPath) ?? new string[] {})
                        .Where(item => !string.IsNullOrWhiteSpace(item))
                        .Select(item => new MergeEditorNodeModel(this.loader, buildPath + item, MergeEditorNodeType.DynamicData))
                    );
            }

            // we could probably push the ToArray repsonsibility from MergeEditorDataTreeModel (all usages of this.nodes) to MergeEditorNodeModel
            this.nodes = dataNodes.Select(m => (ISilverNodeModel)m).ToArray();
        }
		#endregion

		#region ISilverTreeAsyncModel Members

        public event EventHandler Initialized;

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        /// <summary>
        /// False both before loading and after a failed load.
        /// </summary>
        public bool IsInitialized
        {
            get { return this.initialized ?? false; }
        }

		#endregion
        #region FIELD "simplification"

        /// <summary>
        /// Lazily yields every non-category node in the loaded part of this subtree, using an
        /// explicit stack instead of recursion. Because children are pushed in order and popped
        /// last-first, siblings come out in reverse of their Nodes order.
        /// </summary>
        public IEnumerable<MergeEditorNodeModel> Normalize()
        {
            Stack<MergeEditorNodeModel> nodesRemaining = new Stack<MergeEditorNodeModel>(this.nodes.OfType<MergeEditorNodeModel>());

            while (nodesRemaining.Count > 0)
            {
                MergeEditorNodeModel ui = nodesRemaining.Pop();
                // Category nodes are not yielded, but their loaded children are still walked.
                if (ui.NodeType != MergeEditorNodeType.Category)
                {
                    yield return ui;
                }

                // An async child model that has not finished loading is not descended into; this
                // walk never triggers a load.
                if (!(ui.Children is ISilverTreeAsyncModel && !((ISilverTreeAsyncModel)ui.Children).IsInitialized))
                {
                    foreach (MergeEditorNodeModel child in ui.Children.Nodes.OfType<MergeEditorNodeModel>())
                    {
                        nodesRemaining.Push(child);
                    }
				}
            }
        }

        #endregion
    }
}
