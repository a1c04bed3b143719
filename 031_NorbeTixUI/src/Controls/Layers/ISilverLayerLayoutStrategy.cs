/*
 * Computes where content is placed within a layer of the given final size.
 */
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
	public interface ISilverLayerLayoutStrategy
	{
		Rect ArrangeContent(FrameworkElement content, Size finalSize);
	}
}
