// A point in one element's coordinates, read in any other element's coordinates
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace NorbeTix.UI
{
	/// <summary>
	/// A point given in the coordinates of a source element (none: the root visual), that can be read in
	/// the coordinates of any element of the same visual tree.
	/// </summary>
	public class GlobalPoint
	{
		public UIElement SourceElement { get; private set; }

		public Point SourcePoint { get; private set; }

		public double X
		{
			get { return this.SourcePoint.X; }
		}

		public double Y
		{
			get { return this.SourcePoint.Y; }
		}

		public GlobalPoint(UIElement sourceElement, Point sourcePoint)
		{
			this.SourceElement = sourceElement;
			this.SourcePoint = sourcePoint;
		}

		/// <summary>
		/// The mouse position, in the coordinates of the element the event started on.
		/// </summary>
		public GlobalPoint(MouseEventArgs e)
		{
			this.SourceElement = e.OriginalSource as UIElement;
			this.SourcePoint = e.GetPosition(this.SourceElement);
		}

		public static implicit operator GlobalPoint(MouseEventArgs e)
		{
			return new GlobalPoint(e);
		}

		public void Offset(double x, double y)
		{
			this.SourcePoint = new Point(this.SourcePoint.X + x, this.SourcePoint.Y + y);
		}

		/// <summary>
		/// The point in the target's coordinates (no target: the root visual's).
		/// </summary>
		public virtual Point GetPoint(UIElement target)
		{
			Point rootPoint = ToRoot(this.SourceElement, this.SourcePoint);
			if (target == null)
				return rootPoint;
			Visual root = RootOf(target);
			if (root == target)
				return rootPoint;
			GeneralTransform toTarget = target.TransformToAncestor(root).Inverse;
			return toTarget == null ? rootPoint : toTarget.Transform(rootPoint);
		}

		public GlobalPoint GetRootVisualPoint()
		{
			return new GlobalPoint(null, this.GetPoint(null));
		}

		internal static Point ToRoot(UIElement element, Point point)
		{
			if (element == null)
				return point;
			Visual root = RootOf(element);
			return root == element ? point : element.TransformToAncestor(root).Transform(point);
		}

		internal static Visual RootOf(Visual element)
		{
			Visual root = element;
			for (Visual parent = element; parent != null; parent = VisualTreeHelper.GetParent(parent) as Visual)
				root = parent;
			return root;
		}
	}
}
