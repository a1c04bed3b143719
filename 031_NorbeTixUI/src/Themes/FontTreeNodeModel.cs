/*
 * Theme-tree node for a font entry that copies its label into Control and keeps the given
 * category; both stay editable afterwards.
 */
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Themes
{
    /// <summary>
    /// For the theme viewer/editor
    /// </summary>
    public class FontTreeNodeModel : ThemeNodeModel
    {
        public FontTreeNodeModel(string label, string category)
            : base(label)
        {
            Control = label;
            Category = category;
        }

        public string Category { get; set; }

        public string Control { get; set; }

    }
}
