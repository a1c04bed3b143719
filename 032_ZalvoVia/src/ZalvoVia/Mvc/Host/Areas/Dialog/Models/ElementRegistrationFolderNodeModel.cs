/*
 * Builds a folder tree for picking element registrations: each ElementRegistrationFolderNodeModel
 * wraps an ElementRegistrationFolderTreeModel, which fills its child list from the folder and
 * configuration-storage services as soon as it is constructed. A load lists, in order, an optional
 * current-folder entry, an optional parent link, the direct subfolders and then the registrations
 * sorted by name, the registrations as ElementRegistrationNode leaves. The node's Types, Query and
 * FolderFrom setters copy their values into the tree model, which reads them on its next load. The
 * first load runs inside the node's base constructor, while these are still at their defaults;
 * Refresh, or setting CurrentFolderId, reloads with the assigned values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design;
using TorveNor.Design.Properties;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Mvc.Host.Models.Tree;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.Dialog.Models
{
    public class ElementRegistrationFolderNodeModel : HtmlNodeModelBase<ElementRegistrationFolderTreeModel>
    {
        private GetElementRegistrationFrom folderFrom;
        private ElementType[] types = null;
        private BaseElementRegistrationFilter query;

        public ElementRegistrationFolderNodeModel(string folderID, string label, bool isParentLink, bool isRoot)
            : base(new ElementRegistrationFolderTreeModel(folderID, isParentLink, isRoot))
        {
            Label = label;
            this.FolderId = folderID;
        }

        public ElementRegistrationFolderNodeModel(string folderID, string label, bool isParentLink, ElementType[] types, GetElementRegistrationFrom folderFrom)
            : this(folderID, label, isParentLink, false)
        {
            this.Types = types;
            this.FolderFrom = folderFrom;
        }

        public ElementRegistrationFolderNodeModel(string folderID, string label, bool isParentLink, ElementType[] types, GetElementRegistrationFrom folderFrom, BaseElementRegistrationFilter query)
            : this(folderID, label, isParentLink, types, folderFrom)
        {
            this.Query = query;
        }

        /// <summary>
        /// Write-through: the value is kept here and in the wrapped tree model, which uses it on
        /// its next load; the getter returns this node's copy.
        /// </summary>
        public ElementType[] Types
        {
            get { return this.types; }
            set { this.Model.Types = value; this.types = value; }
        }

        /// <summary>
        /// Same write-through as Types; the tree model passes this to the configuration-storage
        /// queries as the filter.
        /// </summary>
        public BaseElementRegistrationFilter Query
        {
            get { return this.query; }
            set { this.Model.Query = value; this.query = value; }
        }

        /// <summary>
        /// Same write-through; for a node with no folder ID, it decides whether a load lists the
        /// home folder or the root folders with configurations.
        /// </summary>
        public GetElementRegistrationFrom FolderFrom
        {
            get { return folderFrom; }
            set { this.Model.FolderFrom = value; folderFrom = value; }
        }

        /// <summary>
        /// Needed for client tree as ID is not passed to the server otherwise
        /// </summary>
        public string FolderId { get; set; }

        public void Refresh()
        {
            this.Model.Refresh();
        }

        public string CurrentFolderId
        {
            get { return this.Model.CurrentFolderId; }
            set { this.Model.CurrentFolderId = value; }
        }

        /// <summary>
        /// Breadth-first search that starts with this node and returns the first node the predicate
        /// accepts, shallower before deeper, or null. Children are queued only from tree models
        /// that finished loading, so nodes under an unloaded or failed model are never visited, and
        /// no load is triggered.
        /// </summary>
        internal ElementRegistrationFolderNodeModel FindNode(Predicate<ElementRegistrationFolderNodeModel> filter)
        {
            // BFS for node
            Queue<ElementRegistrationFolderNodeModel> q = new Queue<ElementRegistrationFolderNodeModel>();
            q.Enqueue(this);

            while (q.Count > 0)
            {
                ElementRegistrationFolderNodeModel item = q.Dequeue();
                if (filter(item)) return item;
                if (item.Model.IsInitialized)
                {
                    var listChildNodes = item.Model.Nodes.OfType<ElementRegistrationFolderNodeModel>().ToArray();
                    if (listChildNodes != null && listChildNodes.Length > 0)
                    {
                        foreach (ElementRegistrationFolderNodeModel childItem in listChildNodes)
                            q.Enqueue(childItem);
                    }
                }
            }

            return null;
        }
    }

    public class ElementRegistrationFolderTreeModel : IHtmlTreeModel
    {
        public string rootFolderId;
        public bool isParentLink;
        public bool isRoot;
        private ElementType[] types = null;
        private BaseElementRegistrationFilter query;
        public List<IHtmlNodeModel> nodes = new List<IHtmlNodeModel>();
        public bool? initialized = null;
        public string currentFolderId = string.Empty;
        private object lockInitThread = new object();
        private GetElementRegistrationFrom folderFrom = GetElementRegistrationFrom.None;

        public ElementRegistrationFolderTreeModel(string rootFolderId, bool isParentLink, bool isRoot)
        {
            this.rootFolderId = rootFolderId;
            this.isParentLink = isParentLink;
            this.isRoot = isRoot;
            Initialize();
        }

        /// <summary>
        /// Allows one initial load: initialized goes from null to false before loading and to true
        /// on success. If the load throws, it stays false, so neither this method (non-null) nor
        /// Refresh (needs true) loads again.
        /// </summary>
        public void Initialize()
        {
            if (initialized != null) return;

            initialized = false;
            InitializeAsync(false);
        }

        public bool IsInitialized
        {
            get { return initialized == true; }
        }

        public IHtmlNodeModel[] Nodes
        {
            // Returns a new array each time; changing it doesn't change the tree.
            get { return nodes.ToArray(); }
        }

        public ElementType[] Types
        {
            get { return types; }
            set
            {
                if (types != value)
                {
                    types = value;
                }
            }
        }

        public BaseElementRegistrationFilter Query
        {
            get { return query; }
            set { query = value; }
        }


        public GetElementRegistrationFrom FolderFrom
        {
            get { return folderFrom; }
            set { folderFrom = value; }
        }

        /// <summary>
        /// Runs synchronously. Clears the children, then loads by case: a blank ID with FolderFrom
        /// None lists the user's home folder; a blank ID with FoldersWithConfiguration lists root
        /// folders; a blank ID with any other FolderFrom lists nothing; a set ID lists that folder.
        /// An exception is swallowed, leaves initialized false and keeps any nodes added before it.
        /// </summary>
        private void InitializeAsync(bool invokeNodeAdded)
        {
            try
            {
                nodes.Clear();
                if (string.IsNullOrWhiteSpace(rootFolderId))
                {
                    if (FolderFrom == GetElementRegistrationFrom.None)
                    {
                        // display home folder
                        string homeFolderId = ServiceHolder.FolderService.GetMyHomeFolderID(UserContextHolder.GetCurrent());
                        this.GetItemsFromFolder(homeFolderId, Query);
                    }
                    else if (FolderFrom == GetElementRegistrationFrom.FoldersWithConfiguration)
                        this.GetRootFolders(Types, Query);

                }
                else
                {
                    this.GetItemsFromFolder(rootFolderId, Query);
                }
                initialized = true;
            }
            catch (System.Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Adds one child per returned root folder with ShowInTree set, each carrying this model's
        /// types, FolderFrom and query; a null types adds nothing.
        /// </summary>
        private void GetRootFolders(ElementType[] types, BaseElementRegistrationFilter query)
        {
            // if types == null we dont want to display any configs thus no folders either
            if (types != null)
            {
                // get all root folders that contain a valid registered element type
                var listRootFolders = ServiceHolder.ConfigurationStorageService.FindRootFoldersWithConfigurationsByQuery(UserContextHolder.GetCurrent(), query);
                nodes.AddRange(listRootFolders.Where(f => f.ShowInTree)
                                .Select(f => new ElementRegistrationFolderNodeModel(f.FolderID, f.EntityName, false, types, folderFrom, query)).ToArray());
            }
        }

        /// <summary>
        /// The gate is the types field, not a parameter: while it is null, nothing is added.
        /// </summary>
        private void GetItemsFromFolder(string folderID, BaseElementRegistrationFilter filter)
        {
            // if types == null we dont want to display any configs thus no folders either
            if (types != null)
            {
                // folders first
                IConfigurationStorageService cs = ServiceHolder.ConfigurationStorageService;
                IFolderService fs = ServiceHolder.FolderService;
                DesignerSettings settings = DesignerSettings.GetSettings();
                // Only for the root tree model, with a non-blank current folder ID and the setting
                // on; an unknown ID adds nothing.
                if (!string.IsNullOrWhiteSpace(this.currentFolderId) && this.isRoot && settings.ShowCurrentFolderInPickers)
                {
                    Folder currentFolder = fs.GetByID(UserContextHolder.GetCurrent(), this.currentFolderId);
                    if (currentFolder != null)
                        nodes.Add(new ElementRegistrationFolderNodeModel(currentFolder.FolderID, "Current: " + currentFolder.EntityName, false, types, folderFrom, filter));
                }
                // Only for models built as parent links, and only when the setting allows it.
                if (isParentLink && settings.ShowParentFolderInPickers)
                {
                    var currentFolder = fs.GetByID(UserContextHolder.GetCurrent(), folderID);
                    if (currentFolder != null)
                    {
                        // A folder with a containing folder links to parents[0], itself created as
                        // a parent link so that it can show the next level up. A folder without
                        // one gets a root entry with an empty ID and FoldersWithConfiguration,
                        // which a Refresh of that entry routes to GetRootFolders.
                        if (!string.IsNullOrWhiteSpace(currentFolder.EntityFolderID))
                        {
                            ParentFolderData[] parents = fs.GetParentFolders(UserContextHolder.GetCurrent(), folderID);
                            if (!ArrayUtilities.IsEmpty(parents) && parents[0].ShowInTree)
                                nodes.Add(new ElementRegistrationFolderNodeModel(parents[0].FolderId, "Parent: " + parents[0].FolderDisplayName, true, types, folderFrom, filter));
                        }
                        else
                        {
                            // no parent, this is ROOT
                            nodes.Add(new ElementRegistrationFolderNodeModel(string.Empty, "Parent: [root]", false, types, GetElementRegistrationFrom.FoldersWithConfiguration, filter));
                        }
                    }
                }
                Folder[] childFolders = fs.GetSubFolders(UserContextHolder.GetCurrent(), folderID);
                // Keeps only non-null subfolders whose containing ID equals folderID, meaning
                // direct children, that are shown in the tree; they keep the service's order.
                nodes.AddRange(childFolders.Where(f => f != null && f.EntityFolderID == folderID && f.ShowInTree)
                    .Select(f => new ElementRegistrationFolderNodeModel(f.FolderID, f.EntityName, false, types, folderFrom, filter)).ToArray());

                // get items in folder
                ElementRegistration[] listElementRegistrations = cs.FindConfigurationsInFolderByQuery(UserContextHolder.GetCurrent(), folderID, filter);

                // components
                nodes.AddRange(listElementRegistrations.OrderBy(e => e.EntityName).Select(r => new ElementRegistrationNode(r.EntityName, r.ComponentRegistrationId)).ToArray());
            }
        }
        /// <summary>
        /// Reloads only after a successful first load, clearing and refilling the children with the
        /// current Types, Query, FolderFrom and currentFolderId.
        /// </summary>
        public void Refresh()
        {
            if (IsInitialized)
            {
                this.initialized = false;
                InitializeAsync(true);
            }
        }

        public string CurrentFolderId
        {
            get { return this.currentFolderId; }
            // Every assignment, even of the same value, triggers Refresh and with it a full reload
            // through the services.
            set
            {
                this.currentFolderId = value;
                Refresh();
            }
        }
    }

    /// <summary>
    /// A leaf for one registration: the label is its name and ElementRegistrationID holds its
    /// registration ID; it is built on a new DummyTreeModel.
    /// </summary>
    public class ElementRegistrationNode : HtmlNodeModelBase<DummyTreeModel>
    {
        public string ElementRegistrationID { get; private set; }

        public ElementRegistrationNode(string name, string id)
            : base(new DummyTreeModel())
        {
            Label = name;
            this.ElementRegistrationID = id;
            this.ImageURI = "";
        }
    }
}
