/*
 * A base content control that shows or hides a highlight element, which derived views supply, by
 * setting its opacity.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Matrix
{
    public class CellHighlighter : ContentControl
    {
        protected FrameworkElement hightlighter;

        public void SetHightlight(bool isHightlighted)
        {
            // Until a template supplies the element, this call does nothing.
            if (hightlighter != null)
                hightlighter.Opacity = isHightlighted ? 1 : 0;
        }
    }
}
