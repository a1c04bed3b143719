// The element that holds a group of tree nodes and the label width they share, written from its caller (SameSizeContent)
using System.Windows.Controls;
using NorbeTix.UI.Controls.PropertyGrid;

namespace NorbeTix.UI.Controls.Timber
{
    /// <summary>
    /// Holds tree nodes as its content; the SameSizeContent labels inside it bind to its LabelWidth,
    /// kept like a ContextEditor's in SameSizeContent's LabelWidth property, so they line up.
    /// </summary>
    public class SilverNodeContainer : ContentControl
    {
        public double LabelWidth
        {
            get { return SameSizeContent.GetLabelWidth(this); }
            set { this.SetValue(SameSizeContent.LabelWidthProperty, value); }
        }
    }
}
