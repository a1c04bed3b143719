// An element's area (or an area in its coordinates), read in any other element's coordinates
using System.Windows;

namespace NorbeTix.UI
{
	/// <summary>
	/// A rectangle in the coordinates of a source element; made from the element alone it is the element's
	/// own area at the time it is read.
	/// </summary>
	public class GlobalRectangle
	{
		private readonly Point location;
		private readonly Size? size;

		public UIElement SourceElement { get; private set; }

		public GlobalRectangle(UIElement sourceElement)
		{
			this.SourceElement = sourceElement;
		}

		public GlobalRectangle(UIElement sourceElement, Point location, Size size)
		{
			this.SourceElement = sourceElement;
			this.location = location;
			this.size = size;
		}

		public GlobalRectangle(UIElement sourceElement, Rect rect)
			: this(sourceElement, rect.Location, rect.Size)
		{
		}

		/// <summary>
		/// The rectangle in the target's coordinates (no target: the root visual's).
		/// </summary>
		public Rect GetRect(UIElement target)
		{
			Size size = this.size ?? this.SourceElement.RenderSize;
			Point topLeft = new GlobalPoint(this.SourceElement, this.location).GetPoint(target);
			Point bottomRight = new GlobalPoint(this.SourceElement, new Point(this.location.X + size.Width, this.location.Y + size.Height)).GetPoint(target);
			return new Rect(topLeft, bottomRight);
		}
	}
}
