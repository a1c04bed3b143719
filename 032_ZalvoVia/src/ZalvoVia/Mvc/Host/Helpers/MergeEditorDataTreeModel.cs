/*
 * Builds one level of a merge-field tree on demand: Initialize picks what to load from the node
 * type and current path, fills the nodes array with MergeEditorNodeModel children and then raises
 * Initialized. At a category root it offers a Data node and a Calculated Fields node. Other paths
 * ask the loader for plain, dynamic and factory fields, and each child carries its dotted path.
 * Optional loader abilities are found by casting the loader to the dynamic, factory and calculated
 * loader interfaces. Normalize later walks the loaded tree and yields its non-category nodes.
 */
using System;
using System.Collections.Generic;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Mvc.Host.Models.Tree;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class MergeEditorDataTreeModel : IHtmlTreeAsyncModel
    {
        /// <summary>
        /// Initialize's switch treats these path values as the two root category nodes, and
        /// LoadCategories creates children with exactly these paths.
        /// </summary>
        public const String DATA_NODE_NAME           = "Data";
        public const String CALCULATED_FIELDS_NODE_NAME = "Calculated Fields";

        private readonly IMergeDataLoader loader;
        private          String           currentPath;
        /// <summary>
        /// Changing the path after Initialize has run does not reload nodes, because Initialize
        /// returns as soon as initialized has a value.
        /// </summary>
        public           String           CurrentPath
        {
            get { return currentPath; }
            set { currentPath = value; }
        }
        private readonly MergeEditorNodeType currentNodeType;
        
        /// <summary>
        /// Stays null until a load method assigns it, including when the loader lacks the needed
        /// interface; Nodes returns an empty array in that case.
        /// </summary>
        private IHtmlNodeModel[] nodes = null;
        /// <summary>
        /// Has three states: null before Initialize, false while loading or after a loader threw,
        /// and true once nodes are set. Any non-null value stops a second load, so a failed load is
        /// not retried.
        /// </summary>
        private bool? initialized = null;


        public MergeEditorDataTreeModel(IMergeDataLoader loader, String path, MergeEditorNodeType nodeType)
        {
            this.loader          = loader;
            this.currentPath     = path;
            this.currentNodeType = nodeType;
        }

        public IHtmlNodeModel[] Nodes
        {
            get { return nodes ?? new IHtmlNodeModel[0]; }
        }

        public void Initialize()
        {
            if (initialized.HasValue) return;

            initialized = false;
            if(loader.IsLoadingAsync)
                InitializeAsync();
            else
                InitializeAsync();
        }

        private void InitializeAsync()
        {
            try
            {
                // For category nodes the path picks the source: empty means the root, and the two
                // constant names mean their fixed groups. Any other path goes to the dynamic and
                // factory loaders, and a null path also falls to default.
                if (currentNodeType == MergeEditorNodeType.Category)
                {
                    switch (currentPath)
                    {
                        case "":
                            LoadCategories();
                            break;

                        case DATA_NODE_NAME:
                            LoadData(String.Empty);
                            break;

                        case CALCULATED_FIELDS_NODE_NAME:
                            LoadCalculatedFields();
                            break;

                        default:
                            LoadDynamicAndFactoryData(currentPath);
                            break;
                    }

                         
                }
                else if (currentNodeType == MergeEditorNodeType.Data
                         || currentNodeType == MergeEditorNodeType.DynamicData)
                    LoadData(currentPath);

                // This is reached only when no loader call threw. Node types other than Category,
                // Data and DynamicData load nothing but are still marked initialized. If a loader
                // throws, the catch leaves initialized false and Initialized is never raised.
                initialized = true;

                if (Initialized != null)
                    Initialized(this, EventArgs.Empty);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A root group gets a node only when the loader would return at least one item for it.
        /// Data always comes before Calculated Fields.
        /// </summary>
        private void LoadCategories()
        {
            var list = new List<IHtmlNodeModel>();

            if (LoaderHasData)
                list.Add(new MergeEditorNodeModel(loader, DATA_NODE_NAME, MergeEditorNodeType.Category));

            if (LoaderHasCalculatedFields)
                list.Add(new MergeEditorNodeModel(loader, CALCULATED_FIELDS_NODE_NAME, MergeEditorNodeType.Category));

            nodes = list.ToArray();
        }

        /// <summary>
        /// True only when the loader implements the calculated interface and returns a non-empty
        /// array. The whole array is loaded just to test its length.
        /// </summary>
        private Boolean LoaderHasCalculatedFields
        {
            get
            {
                var probe = loader as IMergeCalculatedDataLoader;
                if (probe != null)
                {
                    var data = probe.LoadCalculateData();
                    return data != null && data.Length > 0;
                }
                return false;
            }
        }
        private Boolean LoaderHasData
        {
            get
            {
                // This reads the current path, which is normally empty at the root. As with the
                // other calls, a null from LoadData here is replaced with an empty array
                // before it reaches the List constructor.
                var list = new List<string>(loader.LoadData(currentPath) ?? new string[0]);
                var dynamic = loader as IMergeDynamicDataLoader;
                if (dynamic != null)
                {
                    list.AddRange(dynamic.LoadDynamicCategories(String.Empty) ?? new string[0]);
                }
                var factory = loader as IMergeFactoryDataLoader;
                if (factory != null)
                {
                    list.AddRange(factory.LoadFactoryCategories(String.Empty) ?? new string[0]);
                    list.AddRange(factory.LoadFactoryData(String.Empty) ?? new string[0]);
                }

                return list.Count > 0;
            }
        }
        /// <summary>
        /// Sorts the names with default string ordering, then drops blank ones and creates
        /// CalculatedData leaves.
        /// </summary>
        private void LoadCalculatedFields()
        {
            var probe = loader as IMergeCalculatedDataLoader;
            if (probe != null)
            {
                nodes = (probe.LoadCalculateData() ?? new string[0])
                    .OrderBy(fx => fx)
                    .Where(item => !String.IsNullOrWhiteSpace(item))
                    .Select(item => new MergeEditorNodeModel(loader, item, MergeEditorNodeType.CalculatedData))
                    .ToArray();
            }
        }
        /// <summary>
        /// Lists children in a fixed order: plain fields, dynamic categories, dynamic data, factory
        /// categories, factory data. Each child path is the parent path, a dot and the item. For
        /// example, path "Order" with item "Total" gives "Order.Total", while the empty root path
        /// gives just "Total". Blank items are dropped.
        /// </summary>
        private void LoadData(String dataPath)
        {
            var buildPath = dataPath ?? String.Empty;
            if (buildPath.Length > 0) buildPath += ".";
            var dataNodes = new List<MergeEditorNodeModel>();

            dataNodes.AddRange((loader.LoadData(dataPath) ?? new String[0]).Where(item => !String.IsNullOrWhiteSpace(item))
                                   .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.Data)));
            var dynamicLoader = loader as IMergeDynamicDataLoader;
            if (dynamicLoader != null)
            {
                // A category is skipped when a node already added has a DataField equal to its
                // full path. So a name returned both as a field and as a category appears once, as
                // the earlier node.
                dataNodes.AddRange((dynamicLoader.LoadDynamicCategories(dataPath) ?? new String[0])
                                       .Where(item => !String.IsNullOrWhiteSpace(item) &&
                                                      !dataNodes.Any(node => String.Equals(node.DataField, buildPath + item)))
                                       .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.Category)));

                // Dynamic data is requested only below the root; an empty or null path loads none.
                if (!String.IsNullOrEmpty(dataPath))
                dataNodes.AddRange((dynamicLoader.LoadDynamicData(dataPath) ?? new String[0])
                                       .Where(item => !String.IsNullOrWhiteSpace(item))
                                       .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.DynamicData)));
            }
            var factoryLoader = loader as IMergeFactoryDataLoader;
            if (factoryLoader != null)
            {
                dataNodes.AddRange((factoryLoader.LoadFactoryCategories(dataPath) ?? new String[0])
                                       .Where(item => !String.IsNullOrWhiteSpace(item) &&
                                                      !dataNodes.Any(node => String.Equals(node.DataField, buildPath + item)))
                                       .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.Category)));

                dataNodes.AddRange((factoryLoader.LoadFactoryData(dataPath) ?? new String[0])
                                       .Where(item => !String.IsNullOrWhiteSpace(item))
                                       .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.Data)));
            }

            nodes = dataNodes.Select(m => m).ToArray();
        }
        /// <summary>
        /// Handles category paths other than the fixed ones. Unlike LoadData, it never calls the
        /// loader's plain LoadData and always requests dynamic data. Only factory categories are
        /// checked by DataField against nodes already added.
        /// </summary>
        private void LoadDynamicAndFactoryData(String dataPath)
        {
            var buildPath = dataPath ?? String.Empty;
            if (buildPath.Length > 0) buildPath += ".";
            var dataNodes = new List<MergeEditorNodeModel>();
            
            var dynamicLoader = loader as IMergeDynamicDataLoader;
            if (dynamicLoader != null)
            {
                dataNodes.AddRange((dynamicLoader.LoadDynamicCategories(dataPath) ?? new String[0])
                                       .Where(item => !String.IsNullOrWhiteSpace(item))
                                       .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.Category)));
                dataNodes.AddRange((dynamicLoader.LoadDynamicData(dataPath) ?? new String[0])
                                       .Where(item => !String.IsNullOrWhiteSpace(item))
                                       .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.DynamicData)));
            }
            var factoryLoader = loader as IMergeFactoryDataLoader;
            if (factoryLoader != null)
            {
                dataNodes.AddRange((factoryLoader.LoadFactoryCategories(dataPath) ?? new String[0])
                                       .Where(item => !String.IsNullOrWhiteSpace(item) &&
                                                      !dataNodes.Any(node => String.Equals(node.DataField, buildPath + item)))
                                       .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.Category)));
                dataNodes.AddRange((factoryLoader.LoadFactoryData(dataPath) ?? new String[0])
                                       .Where(item => !String.IsNullOrWhiteSpace(item))
                                       .Select(item => new MergeEditorNodeModel(loader, buildPath + item, MergeEditorNodeType.Data)));
            }

            nodes = dataNodes.Select(m => m).ToArray();
        }

        #region IHtmlTreeAsyncModel Members

        public event EventHandler Initialized;

        /// <summary>
        /// False both before loading and after a failed load, because GetValueOrDefault maps null
        /// to false.
        /// </summary>
        public bool IsInitialized
        {
            get { return initialized.GetValueOrDefault(); }
        }

        /// <summary>
        /// Depth-first walk with an explicit stack that yields every node not of type Category,
        /// while still descending into categories. Siblings come out in reverse order, since the
        /// stack pops the last pushed item first. An async child model that is not yet initialized
        /// is not expanded, and the walk never calls Initialize itself.
        /// </summary>
        public IEnumerable<MergeEditorNodeModel> Normalize()
        {
            var items = new Stack<MergeEditorNodeModel>(nodes.OfType<MergeEditorNodeModel>());

            while (items.Count > 0)
            {
                var current = items.Pop();
                if(current.NodeType != MergeEditorNodeType.Category)
                    yield return current;
                if (current.Children is IHtmlTreeAsyncModel && !((IHtmlTreeAsyncModel)current.Children).IsInitialized)
                {
                    continue;
                }
                foreach (var nodeModel in current.Children.Nodes.OfType<MergeEditorNodeModel>())
                {
                    items.Push(nodeModel);
                }
            }
        }

        #endregion
    }

}
