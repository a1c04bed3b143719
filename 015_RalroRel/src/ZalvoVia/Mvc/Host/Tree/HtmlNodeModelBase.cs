/*
 * Base class for a node in an HTML tree that wraps a tree model. That model also serves as the
 * node's children. Only subclasses can set the label and the icon key, while the image URI and the
 * parent node are publicly settable. The style theme keys default to empty strings, and every node
 * is selectable unless a subclass overrides these members.
 */
using System.Diagnostics;
using ZalvoVia.Mvc.Host.Models.Tree;

namespace ZalvoVia.Mvc.Host.Tree
{
    public abstract class HtmlNodeModelBase<TModel> : IHtmlNodeModel where TModel : IHtmlTreeModel
    {
        private TModel model;
        private string label;
        private string imageUri;
        private string nodeIconStyleKey;

        /// <summary>
        /// The model is stored as given, and null is not rejected here, so Model and Children would
        /// then return null.
        /// </summary>
        protected HtmlNodeModelBase(TModel model)
        {
            this.model = model;
        }

        public TModel Model
        {
            [DebuggerStepThrough]
            get { return model; }
        }

        public virtual string Label
        {
            get
            {
                return label;
            }
            protected set
            {
                // The equality check only skips an assignment that would change nothing.
                if (label == value) return;
                label = value;
            }
        }

        public virtual string ImageURI
        {
            get
            {
                return imageUri;
            }
            set
            {
                if (imageUri == value) return;
                imageUri = value;
            }
        }

        public virtual IHtmlNodeModel ParentNode { get; set; }

        /// <summary>
        /// This returns the same object as Model, typed as the interface, so the node's children
        /// are whatever nodes that model lists.
        /// </summary>
        public IHtmlTreeModel Children
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Subclasses override these to supply a theme. Otherwise they return empty strings.
        /// </summary>
        public virtual string StyleThemeKey => string.Empty;
        public virtual string LeafStyleThemeKey => string.Empty;

        public virtual string NodeIconStyleKey
        {
            get {
                return nodeIconStyleKey;
            }
            protected set {
                // As with Label, the comparison only avoids rewriting an equal value.
                if(nodeIconStyleKey != value)
                {
                    nodeIconStyleKey = value;
                }
            }
        }

        public virtual bool IsSelectable
        {
            get
            {
                return true;
            }
        }
    }
}
