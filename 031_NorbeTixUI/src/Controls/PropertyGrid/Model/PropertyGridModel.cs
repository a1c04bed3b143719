/*
 * Root node of a property grid. Its model is a PropertyGridRootNodeModel built from a
 * ContextBuilder, and the provider-only constructor wraps the provider in a KnownContextBuilder.
 * CategoryModel also builds one, with a path, to embed a nested grid as a child row. Its context
 * provider and id come from the root model, and its style key depends on the tree that hosts its
 * view.
 */
using System.Windows;

using NorbeTix.UI.Core;
using NorbeTix.UI.Tree;

using TorveNor.Design.Properties;

using ContextNode = TorveNor.Design.Properties.ContextNode;
using IContextProvider = TorveNor.Design.Properties.IContextProvider;
using PropertyGridRootNodeModel = NorbeTix.UI.Controls.PropertyGrid.Model.PropertyGridRootNodeModel;


namespace NorbeTix.UI.Controls.PropertyGrid.Model
{
    public sealed class PropertyGridModel : SilverNodeModelBase<PropertyGridRootNodeModel>, ISilverUINodeModel, IContextProviderNode
    {
        private string[] path = null;
        private bool isEmbedded;
        public bool IsEmbedded { get { return isEmbedded; } set { isEmbedded = value; } }

        private NorbeTix.UI.Controls.Timber.SilverNode node = null;

        public PropertyGridModel(IContextProvider provider)
            : this(new KnownContextBuilder(provider))
        {
        }
        public PropertyGridModel(ContextBuilder builder)
            : base(new PropertyGridRootNodeModel(builder))
        { }

        public PropertyGridModel(ContextBuilder builder, string[] path)
            : base(new PropertyGridRootNodeModel(builder))
        {
            this.path = path;
        }

        public void SetView(UIElement element)
        {
            // Anything other than a SilverNode clears the stored node, and StyleThemeKey then
            // falls back to the base key.
            this.node = element as NorbeTix.UI.Controls.Timber.SilverNode;
        }

        public override string StyleThemeKey
        {
            get
            {
                NorbeTix.UI.Controls.Timber.SilverTree tree = this.node == null ? null : this.node.Tree;
                if (tree == null)
                    return base.StyleThemeKey;
                // An embedded grid uses the tree's default node style and a top-level grid uses
                // the root node style. An empty root key falls back to the default.
                string key = IsEmbedded ? tree.DefaultNodeStyleKey : tree.RootNodeStyleKey;
                if (string.IsNullOrEmpty(key))
                    key = tree.DefaultNodeStyleKey;
                return key;
            }
        }

        public IContextProvider ContextProvider
        {
            get { return Model.Context; }
        }

        public string ContextId
        {
            get { return Model.ContextId; }
        }
    }

}
