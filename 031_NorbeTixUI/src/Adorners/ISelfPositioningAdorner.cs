/*
 * Lets an adorner position itself against a target within a panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Adorners
{
    public interface ISelfPositioningAdorner
    {
        bool Position(UIElement panel, UIElement target);
    }
}
