/*
 * Tree node for one property-grid category. It wraps a provider's category description and owns a
 * CategoryModel that loads its children from the provider while the node is being built, so nested
 * categories are created recursively. Navigate finds a descendant category by a path of names, and
 * CompareTo gives the order CategoryModel uses to insert siblings. For popup categories, template
 * processing adds an edit link and locks the expander, and the link opens this subtree in a
 * PopupEditorContainer bound to the view stored by SetView. Extenders.Add appends a name to a path
 * without changing the original array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using NorbeTix.UI.Tree;
using NorbeTix.UI.Themes;

using TorveNor.Design.Properties;


namespace NorbeTix.UI.Controls.PropertyGrid.Model
{
    #region Category Node
    public sealed class CategoryNode : SilverNodeModelBase<CategoryModel>, IContextNode, IComparable<ContextNode>, IContextProviderNode, ISilverNodeModelWithProcessOfTemplate, ISilverNodeExpandedModel
    {
        public ContextCategoryNode ContextNode { get; private set; }
        public string[] NodePath { get; private set; }

        /// <summary>
        /// Set by SetView and also used to find the owning tree for styling. It must be set before
        /// the edit link is clicked, because the popup container throws on a null proxy.
        /// </summary>
        private UIElement view;

        public CategoryNode(IContextProvider provider, string[] path, ContextCategoryNode node)
            : base(new CategoryModel(provider, node, path))
        {
            this.ContextNode = node;
            this.NodePath = path;
            Update(ContextNode);
        }

        /// <summary>
        /// Each segment is matched against child categories only, for example ["A","B"] finds child
        /// A, then A's child B. A null or empty path returns this node, and a missing segment
        /// returns null.
        /// </summary>
        internal CategoryNode Navigate(string[] path)
        {
            if (path == null || path.Length == 0)
                return this;
            string name = path[0];
            if (Model.Nodes == null)
                return null;
            foreach (ISilverNodeModel node in Model.Nodes)
            {
                CategoryNode category = (node as CategoryNode);
                if (category == null)
                    continue;
                if (category.Name == name)
                    return category.Navigate(path.Skip(1).ToArray());
            }
            return null;
        }

        #region IContextNode Members

        public new string Name
        {
            get { return ContextNode.Name; }
        }

        ContextNode IContextNode.ContextNode
        {
            get { return ContextNode; }
        }

        /// <summary>
        /// Keeps the same ContextCategoryNode object and only copies the incoming name into it and
        /// into Label. The constructor calls this to set the initial Label.
        /// </summary>
        public void Update(ContextNode node)
        {
            this.Label = ContextNode.Name = node.Name;
        }

        /// <summary>
        /// Properties sort before categories. Between categories the lower Index comes first, and
        /// equal indexes fall back to comparing names. For example, Index 2 against Index 5 gives a
        /// negative result, so this node stays ahead.
        /// </summary>
        public int CompareTo(ContextNode other)
        {
            if (other == null || this.ContextNode == null)
                return -1;
            if (other is ContextPropertyNode)
                return 1;
            int result = this.ContextNode.Index.CompareTo(other.Index);
            if (result == 0)
                result = (this.ContextNode.Name ?? String.Empty).CompareTo(other.Name);
            return result;
        }

        #endregion

        public IContextProvider ContextProvider
        {
            get { return Model.ContextProvider; }
        }

        /// <summary>
        /// Names of the template parts that ProcessTemplate looks up.
        /// </summary>
        public new string[] TemplateChildren
        {
            get
            {
                return new string[]
                {
                    "RightSideContainer",
                    "ExpandToggler"
                };
            }
        }

        public new void ProcessTemplate(System.Collections.Generic.IDictionary<string, DependencyObject> templateChildren)
        {
            var rightSide = templateChildren.ContainsKey("RightSideContainer") ? templateChildren["RightSideContainer"] as Panel : null;
            // Only popup categories get the edit link, and only when the template supplies a panel
            // under that name.
            if (rightSide != null && ContextNode.UsePopupEditor)
            {
                var btn = new Button()
                {
                    Content = "[edit]",
                    Margin = new Thickness(5)
                };
                btn.ClickMode = ClickMode.Release;
                btn.Click += OnPopupLinkClick;
                ThemeManager.SetStyleKey(btn, "Link");
                rightSide.Children.Add(btn);
            }

            var toggle = templateChildren.ContainsKey("ExpandToggler") ? templateChildren["ExpandToggler"] as UIElement : null;
            // Stops clicks on the expander of a popup category, whose subtree is opened in the
            // popup window instead.
            if (toggle != null && ContextNode.UsePopupEditor)
                toggle.IsHitTestVisible = false;
        }

        private void OnPopupLinkClick(object sender, RoutedEventArgs e)
        {
            var popup = new PopupEditorContainer(this, view);
            popup.Show();
        }

        public void SetView(UIElement element)
        {
            this.view = element;
        }

        #region leaf style

        /// <summary>
        /// For popup categories this prefers the node's own style key, then the default node style
        /// of the tree found through the view. In every other case, including when both keys are
        /// blank, the base leaf style applies.
        /// </summary>
        public override string LeafStyleThemeKey
        {
            get
            {
                if (this.ContextNode.UsePopupEditor)
                {
                    var style = this.StyleThemeKey;
                    if (string.IsNullOrWhiteSpace(style) && this.view != null)
                    {
                        var tree = Providers.Extenders.GetProvidedStuff<Timber.SilverTree>(this.view);
                        if (tree != null)
                            style = tree.DefaultNodeStyleKey;
                    }
                    if (!string.IsNullOrWhiteSpace(style))
                        return style;
                }

                return base.LeafStyleThemeKey;
            }
        }

        #endregion

        #region Expandability
        /// <summary>
        /// Starts collapsed when the category uses a popup editor or is marked as initially
        /// collapsed.
        /// </summary>
        public bool IsExpanded
        {
            get { return !ContextNode.UsePopupEditor && !ContextNode.InitiallyCollapsed; }
        }
        #endregion
    }
    #endregion


    public static class Extenders
    {
        /// <summary>
        /// Returns a new array, for example ["A"] and "B" give ["A","B"]. A null or empty path
        /// gives ["B"].
        /// </summary>
        public static string[] Add(this string[] path, string category)
        {
            if (path == null || path.Length == 0)
                return new[] { category };

            string[] newPath = new string[path.Length + 1];
            Array.Copy(path, 0, newPath, 0, path.Length);
            newPath[newPath.Length - 1] = category;
            return newPath;
        }
    }
}
