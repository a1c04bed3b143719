using System;
using System.Windows;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Dialogs;
using System.Linq;

namespace NorbeTix.UI.Themes
{
    /// <summary>
    /// Tree node whose label names a theme element or category; it has no styles, icons or
    /// checkbox.
    /// </summary>
    public class ThemeNodeModel : ISilverNodeModel
    {
        #region ISilverTreeModel Members

        protected ThemeTreeModel children = new ThemeTreeModel();
        private string label;
        private ISilverNodeModel parentNode;

        public ThemeNodeModel(string label)
        {
            this.label = label;
        }

        public ISilverNodeModel ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

		public ISilverTreeModel Children
		{
			get { return children; }
		}

		/// <summary>
		/// Style that can be applied to the button part of the tree node
		/// None of the nodes have any Style attached
		/// </summary>
		public Style Style
		{
			get { return null; }
		}

		/// <summary>
		/// Style that can be applied to the string part of the tree node
		/// None of the nodes have any Style attached
		/// </summary>
		public Style LeafStyle
		{
			get { return null; }
		}

		/// <summary>
		/// Style Key that can be applied to the Button of the node.
		/// None is applied; returns an empty string.
		/// </summary>
		public string StyleThemeKey
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Style Key that can be applied to the label of the node.
		/// None is applied; returns an empty string.
		/// </summary>
		public string LeafStyleThemeKey
		{
			get { return String.Empty; }
		}

        public string Label
        {
            get { return label; }
        }

        /// <summary>
        /// Returns an Empty String
        /// </summary>
        public virtual string ImageURI
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns an Empty String
        /// </summary>
        public string NodeIconStyleKey
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns False
        /// </summary>
        public bool ShowCheckBox
        {
            get { return false; }
        }

		/// <summary>
		/// This overload does not set the child's ParentNode, unlike the string overload.
		/// </summary>
		public void AddChildren(ISilverNodeModel children)
		{
			this.children.AddNode(children);
		}

        /// <summary>
        /// Creates a child with this node as its parent and returns it, so it can be used as a
        /// category.
        /// </summary>
        public virtual ISilverNodeModel AddChildren(string label)
        {
            var child = new ThemeNodeModel(label);
			this.children.AddNode(child);
            child.ParentNode = this;

            return child;
        }

        #endregion

        /// <summary>
        /// Returns the first direct child with this label, or null; the cast throws if a matching
        /// child is not a ThemeNodeModel.
        /// </summary>
        public ThemeNodeModel GetChildren(string label)
        {
            return children.Nodes.Where(node => node.Label == label).Cast<ThemeNodeModel>().FirstOrDefault();
        }

        public virtual bool IsSelectable
        {
            get 
            {
                return true;
            }
        }
    }


    /// <summary>
    /// Marks a grouping node; no behavior differs from ThemeNodeModel, so the type is used only as
    /// a marker.
    /// </summary>
    public class CategoryTreeNodeModel : ThemeNodeModel
    {
        public CategoryTreeNodeModel(string label) : base(label)
        {
        }
    }
}
