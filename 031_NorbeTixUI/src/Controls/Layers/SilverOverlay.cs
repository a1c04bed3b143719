/*
 * A Canvas subclass that adds nothing beyond a default constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Layers
{
    public class SilverOverlay : Canvas
    {
        public SilverOverlay() { }
    }
}
