// Plane geometry of the designer's hit tests
using System;
using System.Windows;

namespace NorbeTix.UI
{
	public static class GeometryExtenders
	{
		/// <summary>
		/// The distance from the point to the segment start..end, with the segment's point nearest to it.
		/// </summary>
		public static double DistanceToSegment(Point point, Point start, Point end, out Point nearest)
		{
			Vector segment = end - start;
			double lengthSquared = segment.LengthSquared;
			double t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, Vector.Multiply(point - start, segment) / lengthSquared));
			nearest = start + t * segment;
			return (point - nearest).Length;
		}
	}
}
