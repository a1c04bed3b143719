/*
 * Core tree node: label, image, settable parent, child tree, selection and checkbox flags, and
 * styles given directly or by theme key.
 */
using System.Windows;

namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeModel
    {
        string Label { get; }
        string ImageURI { get; }

        ISilverNodeModel ParentNode { get; set; }

        ISilverTreeModel Children { get;  }

        bool IsSelectable { get; }
        bool ShowCheckBox { get; }
        Style Style { get; }
        Style LeafStyle { get; }
        string StyleThemeKey { get; }
        string LeafStyleThemeKey { get; }

        string NodeIconStyleKey { get; }
    }
}
