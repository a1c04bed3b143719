/*
 * A fixed-size window around a designer element that can be closed but not maximized or resized,
 * and that is laid out by DesignerWindowLayoutStrategy.
 */
using System.Windows;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls
{
	public sealed class DesignerWindow : SilverWindowBase
	{
		public DesignerWindow(FrameworkElement designer)
			: base(designer)
		{
			ThemeManager.SetStyleKey(this.Content, "SilverDesignerWindow");
			this.CanMaximize = false;
			this.CanResize = false;
			this.CanClose = true;
			this.LayoutStrategy = new DesignerWindowLayoutStrategy();
		}
	}
}
