/*
 * Shows each top-level node of a property-grid model as its own tab, and each tab holds a
 * PropertyGridTree for that node. Initialize builds the model from the given context provider,
 * subscribes to its initialization, error and node add/remove events, and then starts
 * initialization. When the model reports it is initialized, a tab is created for each non-null
 * node. Later node additions append a tab, and removals dispose and drop the matching tab. Each
 * tab's Tag holds its node, which is how removal finds it. Handlers that touch Items re-run
 * themselves through SilverDispatcher.Send when raised off the UI thread.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TorveNor.Design.Properties;
using TorveNor.SL;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public sealed class PropertyGridTabControl : SilverTabControl, IObjectEditor
    {
        /// <summary>
        /// Stays null until Initialize runs, so ContextProvider returns null before then. Handlers
        /// compare the sender with model.Model to ignore events from a model that a later
        /// Initialize call has replaced.
        /// </summary>
        private NorbeTix.UI.Controls.PropertyGrid.Model.PropertyGridModel model = null;
        private ISilverContext editorSilverContext = null;
        private EditorInformation editorInformation = null;

        public PropertyGridTabControl()
            : base()
        {
            ThemeManager.SetStyleKey(this, "SilverTabControl");
        }

        ISilverContext IObjectEditor.SilverContext
        {
            get { return this.editorSilverContext; }
        }

        IContextProvider IObjectEditor.ContextProvider
        {
            get { return model != null ? model.ContextProvider : null; }
        }

        event System.Action<IObjectEditor> IObjectEditor.Completed
        {
            // Handlers added here are not stored, so no subscriber of Completed is ever called by
            // this editor.
            add { }
            remove { }
        }

        EditorInformation IObjectEditor.EditorInformation
        {
            get { return this.editorInformation; }
        }

        /// <summary>
        /// The handlers are attached before model.Model.Initialize() is called, so events raised
        /// while initialization runs still reach them.
        /// </summary>
        public void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information)
        {
            editorSilverContext = context;
            editorInformation = information;
            model = new NorbeTix.UI.Controls.PropertyGrid.Model.PropertyGridModel(provider);
            model.Model.Initialized += OnModelInitialized;
            model.Model.InitializeError += OnModelInitializeError;
            model.Model.NodeAdded += OnModelNodeAdded;
            model.Model.NodeRemoved += OnModelNodeRemoved;
            model.Model.Initialize();
        }

        private void OnModelNodeAdded(ISilverTreeModel sender, SilverTreeModelEventArgs args)
        {
            // Node events are dropped until the model is initialized; the Initialized handler then
            // builds tabs from the full Nodes list, so adding them here as well would duplicate
            // tabs.
            if (sender != model.Model || !model.Model.IsInitialized)
                return;

            if (!SilverDispatcher.IsOnUIThread)
            {
                // Send hands this same handler and its arguments to the UI thread; the return
                // stops the body from also running on the current thread.
                SilverDispatcher.Send<ISilverTreeModel, SilverTreeModelEventArgs>(OnModelNodeAdded, sender, args);
                return;
            }

            var tree = new PropertyGridTree("AlternatePropertyGrid");
            tree.Initialize(args.Node);
            tree.Margin = new Thickness(8);

            var tabItem = new TabItem()
            {
                Header = args.Node.Label,
                Content = tree,
                Tag = args.Node
            };

            this.Items.Add(tabItem);
        }

        private void OnModelNodeRemoved(ISilverTreeModel sender, SilverTreeModelEventArgs args)
        {
            if (sender != model.Model || !model.Model.IsInitialized)
                return;

            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<ISilverTreeModel, SilverTreeModelEventArgs>(OnModelNodeRemoved, sender, args);
                return;
            }

            // Tabs are matched by reference against the node stored in Tag; if no tab holds this
            // node, nothing is removed.
            var tabItem = this.Items.OfType<TabItem>().FirstOrDefault(ti => ti.Tag == args.Node);
            
            if (tabItem != null)
            {
                var contentTree = tabItem.Content as PropertyGridTree;

                // The tree is disposed before its tab leaves Items.
                if (contentTree != null)
                    contentTree.Dispose();

                this.Items.Remove(tabItem);
            }
        }

        private void OnModelInitializeError(object sender, SilverTreeAsyncModelErrorArgs e)
        {
            // This returns only for events from an earlier model, so an error raised during
            // initialization always shows a popup.
            if (sender != model.Model)
                return;

            SilverErrorPopup.ShowExeption("Error creating context provider model.", e.Error);
        }

        private void OnModelInitialized(object sender, System.EventArgs args)
        {
            if (sender != model.Model || !model.Model.IsInitialized)
                return;

            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<object, System.EventArgs>(OnModelInitialized, sender, args);
                return;
            }

            // A null Nodes list is treated as empty, and null entries get no tab.
            foreach (ISilverNodeModel node in model.Model.Nodes ?? new ISilverNodeModel[0])
            {
                if (node == null)
                    continue;

                var tree = new PropertyGridTree("AlternatePropertyGrid");
                tree.Initialize(node);
                tree.Margin = new Thickness(8);

                var tabItem = new TabItem()
                {
                    Header = node.Label,
                    Content = tree,
                    Tag = node
                };

                this.Items.Add(tabItem);
            }
        }
    }
}
