/*
 * Theme-tree node that stores its label again as Control and keeps the category it was built with;
 * both stay editable afterwards.
 */
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Themes
{
    /// <summary>
    /// For the theme viewer/editor
    /// </summary>
    public class ControlTreeNodeModel : ThemeNodeModel
    {
        public ControlTreeNodeModel(string label, string category)
            : base(label)
        {
            Control = label;
            Category = category;
        }

        public string Category { get; set; }

        public string Control { get; set; }

    }
}
