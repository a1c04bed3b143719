using System;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	/// <summary>
	/// Represents the thickness of a frame around a rectangle. Four Double values describe the Left, Top, Right, and Bottom sides of the rectangle, respectively.
	/// </summary>
	public class Thickness
	{
		/// <summary>
		/// All four sides 0, to be set one by one.
		/// </summary>
		public Thickness()
		{
		}

		/// <summary>
		/// The constructor to use when all four sides recieve the same thickness
		/// </summary>
		public Thickness(double value)
		{
			// Gives all four sides the same value, e.g. new Thickness(2) sets Left, Top, Right and
			// Bottom to 2.
			this.Left = this.Right = this.Top = this.Bottom = value;
		}

		/// <summary>
		/// Create a new instance of the Thickness class using the specified values.
		/// </summary>
		public Thickness(double left, double top, double right, double bottom)
		{
			// The arguments run left, top, right, bottom, clockwise from the left side; swapping
			// them moves the padding to the wrong edge.
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}

		/// <summary>
		/// Gets the height of the top of the rectangle.
		/// </summary>
		public double Top
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the width of the left side of the rectangle.
		/// </summary>
		public double Left
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the width of the right side of the rectangle.
		/// </summary>
		public double Right
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the height of the bottom of the rectangle.
		/// </summary>
		public double Bottom
		{
			get;
			set;
		}
	}
}
