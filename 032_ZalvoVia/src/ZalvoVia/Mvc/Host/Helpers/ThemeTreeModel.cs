/*
 * Builds a labelled tree of theme nodes. ThemeTreeModel holds a list of nodes, and each
 * ThemeNodeModel owns a ThemeTreeModel of its children, linked back through ParentNode. The
 * subclasses only tag nodes; the control and font nodes also keep their label as Control, together
 * with a category. Style keys, image and icon always return empty strings.
 */
using System.Collections.Generic;
using System.Linq;
using ZalvoVia.Mvc.Host.Models.Tree;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class ThemeTreeModel : IHtmlTreeModel
    {
        private List<IHtmlNodeModel> nodes = new List<IHtmlNodeModel>();

        public IHtmlNodeModel[] Nodes { 
            get
            {
                // Returns a copy, so changing the array leaves the tree unchanged; AddNode is the
                // only way to add a node.
                return nodes.ToArray();
            } 
        }

        public void AddNode(IHtmlNodeModel node)
        {
            this.nodes.Add(node);
        }
    }

    public class ThemeNodeModel : IHtmlNodeModel
    {
        private string label;
        protected ThemeTreeModel children = new ThemeTreeModel();

        public ThemeNodeModel(string label)
        {
            this.label = label;
        }

        #region IHtmlNodeModel Members

        public IHtmlNodeModel ParentNode { get; set; }

        public IHtmlTreeModel Children
        {
            get { return this.children; }
        }

        public string StyleThemeKey
        {
            get { return string.Empty; }
        }

        public string LeafStyleThemeKey
        {
            get { return string.Empty; }
        }

        public string Label
        {
            get { return this.label; }
        }

        public virtual string ImageURI
        {
            get { return string.Empty; }
        }

        public string NodeIconStyleKey
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Unlike AddChildren(string), this overload does not set ParentNode on the added node.
        /// </summary>
        public void AddChildren(IHtmlNodeModel children)
        {
            this.children.AddNode(children);
        }

        public virtual IHtmlNodeModel AddChildren(string label)
        {
            ThemeNodeModel obj = new ThemeNodeModel(label);
            this.children.AddNode(obj);
            obj.ParentNode = this;
            return obj;
        }

        public ThemeNodeModel GetChildren(string label)
        {
            // Returns null when no child has the label. Only the first match is cast, so if that
            // match is not a ThemeNodeModel the cast throws InvalidCastException.
            return (ThemeNodeModel) this.children.Nodes.Where(node => node.Label == label).Cast<ThemeNodeModel>().FirstOrDefault();
        }

        public virtual bool IsSelectable
        {
            get { return true; }
        }

        public IHtmlNodeModel[] Nodes { get; private set; }

        #endregion
    }

    public class CategoryTreeNodeModel : ThemeNodeModel
    {
        public CategoryTreeNodeModel(string label) : base(label)
        {
        }
    }

    public class ControlTreeNodeModel : ThemeNodeModel
    {
        public ControlTreeNodeModel(string label, string category) : base(label)
        {
            // Control starts equal to the label; either property can be changed afterwards through
            // its setter.
            this.Control = label;
            this.Category = category;

        }

        public string Category{ get; set; }

        public string Control { get; set; }
    }

    public class FontTreeNodeModel : ThemeNodeModel
    {
        public FontTreeNodeModel(string label, string category)
            : base(label)
        {
            this.Control = label;
            this.Category = category;

        }

        public string Category { get; set; }

        public string Control { get; set; }
    }
}
