/*
 * Builds a lazily loaded picker tree of element registrations grouped by folder and filtered to
 * one ElementType. The root model can list a "Current:" folder and a "Parent:" folder, and it ends
 * with a "Shared Folder" entry. Each folder node owns an ElementRegistrationTreeModel. After
 * Initialize, that model loads an optional parent link, then the subfolders, then the
 * registrations in the folder. Both async models move initialized from null to false to true and
 * store the nodes array before raising Initialized. If loading throws, they raise InitializeError
 * and log a warning. Registration leaves use DummyTreeModel and have no children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Logging;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace NorbeTix.UI.Tree.Models
{
    /// <summary>
    /// Top of the picker; its child model works out which folder entries to show for the given
    /// element type and current registration.
    /// </summary>
    public sealed class ElementRegistrationRootNodeModel : SilverNodeModelBase<ElementRegistrationRootTreeModel>
    {
        public string FolderId { get; private set; }

        public ElementRegistrationRootNodeModel(ElementType elementType, string currentRegistrationId)
            : base(new ElementRegistrationRootTreeModel(elementType, currentRegistrationId))
        {
            // The root has no text of its own; its child folder nodes carry the labels.
            Label = string.Empty;
        }
    }

    public sealed class ElementRegistrationRootTreeModel : ISilverTreeAsyncModel
    {
        private string currentRegistrationId;
        private ElementType elementType;

        public ElementRegistrationRootTreeModel(ElementType elementType, string currentRegistrationId)
        {
            this.elementType = elementType;
            this.currentRegistrationId = currentRegistrationId;
        }

        /// <summary>
        /// Tri-state flag: null means loading was never started, false means it is loading or
        /// failed, and true means it has loaded. After a failure it stays false, so Initialize does
        /// not retry.
        /// </summary>
        private bool? initialized = null;
        public void Initialize()
        {
            // The guard makes repeated calls start only one load.
            if (initialized != null) return;

            initialized = false;

            // Loading runs through StartThread, so Initialize returns before any nodes exist and
            // callers must wait for Initialized or InitializeError.
            TorveNor.SL.SilverDispatcher.StartThread(InitializeAsync);
        }

        private ISilverNodeModel[] nodes;

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized
        {
            get { return initialized ?? false; }
        }

        public ISilverNodeModel[] Nodes
        {
            get
            {
                // Returns an empty array rather than null until loading completes, and also after
                // a failed load.
                return nodes ?? new ISilverNodeModel[0];
            }
        }

        private void InitializeAsync()
        {
            try
            {
                List<ISilverNodeModel> nodesList = new List<ISilverNodeModel>();

                TorveNor.Design.DesignerSettings designerSettings = LocalServices.LocalServicesHelper.DesignerSettingsService.DesignerSettings;
                // get current folder element is in

                IConfigurationStorageService configurationStorage = ConfigurationStorageService.Instance;
                // With a blank current id this block is skipped and the list holds only the Shared
                // Folder entry.
                if (!string.IsNullOrWhiteSpace(currentRegistrationId))
                {
                    ElementRegistration currentElementRegistration = configurationStorage.GetByID(SilverServices.Context, currentRegistrationId);
                    // The folder is looked up only if the registration exists, so currentFolder is
                    // null whenever the registration is missing.
                    TorveNor.ServiceLayer.Services.Folder.Folder currentFolder = currentElementRegistration != null ? SilverServices.FolderService.GetByID(SilverServices.Context, currentElementRegistration.EntityFolderID) : null;

                    // Added first so it sits at the top; its folder id is the folder that holds
                    // the current registration.
                    if (currentElementRegistration != null && designerSettings.ShowCurrentFolderInPickers && currentFolder != null)
                    {
                        //if current registration, should be at the top
                        nodesList.Add(new ElementRegistrationFolderNodeModel(elementType, "Current: " + currentFolder.EntityName, currentElementRegistration.EntityFolderID));
                    }

                    // A blank EntityFolderID means the current folder has no parent, so no
                    // "Parent:" entry is offered.
                    if (currentFolder != null && designerSettings.ShowParentFolderInPickers && !string.IsNullOrWhiteSpace(currentFolder.EntityFolderID))
                    {
                        TorveNor.ServiceLayer.Services.Folder.Folder parentFolder = null;
                        // A failed parent lookup is swallowed so the rest of the list still loads;
                        // the "Parent:" entry is just left out. The entry is built with
                        // isParentFolderLink true, so expanding it can offer the next parent up.
                        try
                        {
                            parentFolder = SilverServices.FolderService.GetByID(SilverServices.Context, currentFolder.EntityFolderID);
                        }
                        catch (Exception)
                        { }
                        //if non-root folder, display parent
                        if (parentFolder != null)
                            nodesList.Add(new ElementRegistrationFolderNodeModel(elementType, "Parent: " + parentFolder.EntityName, parentFolder.FolderID, true));
                    }
                }
                //add root folder.
                nodesList.Add(new ElementRegistrationFolderNodeModel(elementType, "Shared Folder", string.Empty));

                // nodes is set before initialized and before the event, so handlers see the full
                // list.
                nodes = nodesList.ToArray();
                initialized = true;

                // Handlers are invoked directly on the thread that runs InitializeAsync.
                if (Initialized != null)
                    Initialized(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // On failure nodes stays null and initialized stays false, so Nodes is empty and
                // IsInitialized is false.
                if (this.InitializeError != null)
                    this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));

                Logging.Extenders.LogWarning(ex);
            }
        }
    }

    /// <summary>
    /// Folder entry in the picker; each instance creates its own child model for the contents of
    /// folderId.
    /// </summary>
    public sealed class ElementRegistrationFolderNodeModel : SilverNodeModelBase<ElementRegistrationTreeModel>
    {
        public string FolderId { get; private set; }
        /// <summary>
        /// Ordinary folders are not parent links, so their contents start with subfolders.
        /// </summary>
        public ElementRegistrationFolderNodeModel(ElementType elementType, string label, string folderId) : this(elementType, label, folderId, false)
        { }
        public ElementRegistrationFolderNodeModel(ElementType elementType, string label, string folderId, bool isParentFolderLink)
            : base(new ElementRegistrationTreeModel(elementType, folderId, isParentFolderLink))
        {
            Label = label;
            // Links the child model back to this node.
            this.Model.Parent = this;
            // An empty FolderId stands for the shared root; the child model resolves it only when
            // it loads.
            this.FolderId = folderId;
        }
    }

    /// <summary>
    /// Loads one folder's contents in this order: an optional parent link, then subfolders, then
    /// registrations of the element type.
    /// </summary>
    public sealed class ElementRegistrationTreeModel : ISilverTreeAsyncModel
    {
        private string folderId;
        private ElementType elementType;
        private bool isParentFolderLink;
        internal ElementRegistrationFolderNodeModel Parent { private get; set; }

        public ElementRegistrationTreeModel(ElementType elementType, string folderId, bool isParentFolderLink)
        {
            this.elementType = elementType;
            this.folderId = folderId;
            this.isParentFolderLink = isParentFolderLink;
        }

        private bool? initialized = null;
        public void Initialize()
        {
            if (initialized != null) return;

            initialized = false;

            TorveNor.SL.SilverDispatcher.StartThread(InitializeAsync);
        }

        private ISilverNodeModel[] nodes;

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized
        {
            get { return initialized ?? false; }
        }

        public ISilverNodeModel[] Nodes
        {
            get
            {
                return nodes ?? new ISilverNodeModel[0];
            }
        }

        private void InitializeAsync()
        {
            try
            {
                List<ISilverNodeModel> nodesList = new List<ISilverNodeModel>();

                // Example: the "Shared Folder" node passes string.Empty, so the first load
                // replaces the field with the Components system folder id. The node's own FolderId
                // stays empty.
                if (string.IsNullOrEmpty(folderId))
                {
                    // start from shared folder
                    folderId = SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, TorveNor.ServiceLayer.Services.Folder.SystemFolder.Components);
                }

                //parent folder
                if (this.isParentFolderLink)
                {
                    // The setting is checked again when the folder is expanded, not only when the
                    // root list is built.
                    TorveNor.Design.DesignerSettings designerSettings = LocalServices.LocalServicesHelper.DesignerSettingsService.DesignerSettings;
                    if (designerSettings.ShowParentFolderInPickers)
                    {
                        TorveNor.ServiceLayer.Services.Folder.Folder currentFolder = SilverServices.FolderService.GetByID(SilverServices.Context, folderId);
                        // Walking up stops at a folder without EntityFolderID. Each "Parent:"
                        // node, when expanded, offers its own parent until the top is reached.
                        if (currentFolder != null && !string.IsNullOrWhiteSpace(currentFolder.EntityFolderID))
                        {
                            TorveNor.ServiceLayer.Services.Folder.Folder parentFolder = SilverServices.FolderService.GetByID(SilverServices.Context, currentFolder.EntityFolderID);
                            if (parentFolder != null)
                                nodesList.Add(new ElementRegistrationFolderNodeModel(elementType, "Parent: " + parentFolder.EntityName, parentFolder.FolderID, true));
                        }
                    }
                }

                //get sub folders
                IConfigurationStorageService configurationStorage = ConfigurationStorageService.Instance;
                // Only elementType is passed in the type array, so subfolders are looked up for
                // that type alone.
                TorveNor.ServiceLayer.Services.Folder.Folder[] subFolders = configurationStorage.FindSubFoldersWithConfigurations(
                    SilverServices.Context,
                    folderId,
                    new ElementType[] { elementType });
                // A null or empty result adds nothing, and the folder can end with no children.
                if (subFolders != null && subFolders.Length > 0)
                {
                    foreach (TorveNor.ServiceLayer.Services.Folder.Folder subFolder in subFolders)
                    {
                        nodesList.Add(new ElementRegistrationFolderNodeModel(elementType,subFolder.EntityName, subFolder.FolderID));
                    }
                }

                //get elements
                ElementRegistration[] subConfigs = configurationStorage.FindConfigurationsInFolder(
                    SilverServices.Context,
                    folderId,
                    new ElementType[] { elementType });
                if (subConfigs != null && subConfigs.Length > 0)
                {
                    foreach (ElementRegistration childRegistration in subConfigs)
                    {
                        // Leaves show the registration Name and keep ComponentRegistrationId for
                        // the caller that reads the picked node.
                        nodesList.Add(new ElementRegistrationNodeModel(childRegistration.Name, childRegistration.ComponentRegistrationId));
                    }
                }

                // Same publish order as the root: nodes first, then the flag, then the event.
                nodes = nodesList.ToArray();
                initialized = true;

                if (Initialized != null)
                    Initialized(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Failure leaves Nodes empty and initialized false, so this folder is never
                // reloaded.
                if (this.InitializeError != null)
                    this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));

                Logging.Extenders.LogWarning(ex);
            }
        }
    }

    /// <summary>
    /// Selectable registration entry; DummyTreeModel gives it no children.
    /// </summary>
    public sealed class ElementRegistrationNodeModel : SilverNodeModelBase<DummyTreeModel>
    {
        public string RegistrationId { get; private set; }
        public ElementRegistrationNodeModel(string label, string registrationId)
            : base(new DummyTreeModel())
        {
            Label = label;
            RegistrationId = registrationId;
        }
    }
}
