/*
 * Turns a stack child into a LayoutElement along the horizontal or the vertical axis. When the
 * child is a SilverFormComponentBase, its requested size and limits on that axis are used. Any
 * other child gets desired size 0 and NaN limits, which means unbounded. StackChild is kept on the
 * element so the layout result can be mapped back to its child.
 */
using NorbeTix.UI.Forms;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Designers.Forms.Containers.Internals;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public static class LayoutExtenders
	{
		public static LayoutElement GetHorizontalCalcElement(SilverStackChildInfo control, LayoutElementType type)
		{
			var child = control.Child as SilverFormComponentBase;
			var reqhsize = 0.0;
			if (child != null)
				reqhsize = child.RequestedWidth;
			// A NaN or infinite requested width becomes 0, so the sums in layout stay finite.
			if (double.IsNaN(reqhsize) || double.IsInfinity(reqhsize))
				reqhsize = 0.0;
			var retElement = new LayoutElement(control.Child, null, type, reqhsize,
				child == null ? double.NaN : child.RequestedMinWidth,
				child == null ? double.NaN : child.RequestedMaxWidth, 0);
			retElement.StackChild = control;
			
			return retElement;
		}
		public static LayoutElement GetVerticalCalcElement(SilverStackChildInfo control, LayoutElementType type)
		{
			var child = control.Child as SilverFormComponentBase;
			var reqhsize = 0.0;
			if (child != null)
				reqhsize = child.RequestedHeight;
			// Same rule as the horizontal case, applied to height.
			if (double.IsNaN(reqhsize) || double.IsInfinity(reqhsize))
				reqhsize = 0.0;

			var retElement = new LayoutElement(control.Child, null, type, reqhsize,
				child == null ? double.NaN : child.RequestedMinHeight,
				child == null ? double.NaN : child.RequestedMaxHeight, 0);
			retElement.StackChild = control;
			return retElement;
		}
	}
}
