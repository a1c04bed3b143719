/*
 * Describes a rectangle by its four edges in PDF units and keeps left no greater than right and
 * top no greater than bottom. Each edge is stored as nullable and reads as 0 while unset. A setter
 * swaps its pair of edges once both values exist and are out of order. Width and height are
 * derived from the edges.
 */
using Unit = PdfSharp.Drawing.XUnit;
using PdfSharp.Drawing;

namespace TorveNor.Design.Page
{
	public sealed class PDFRectangle
	{

		#region Constructors

		public PDFRectangle()
		{
		}

		public PDFRectangle(Unit left, Unit top, Unit right, Unit bottom)
		{
			// The fields are assigned directly here; only the property setters perform the swap.
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		#endregion

		#region Properties

		Unit? left;
		public Unit Left
		{
			get {
				return this.left ?? 0;
			}
			set {
				this.left = value;
				this.EnsureLeftRight();
			}
		}

		Unit? right;
		public Unit Right
		{
			get {
				return this.right ?? 0;
			}
			set {
				this.right = value;
				this.EnsureLeftRight();
			}

		}
		private void EnsureLeftRight()
		{
			// Example: setting Left to 10 and then Right to 4 leaves Left at 4 and Right at 10.
			// With only one side set, nothing is compared.
			if (this.left.HasValue &&
				this.right.HasValue &&
				(float?)this.left > (float?)this.right)
			{
				var t = this.left.Value;
				this.left = this.right;
				this.right = t;
			}
		}
		
		Unit? top;
		public Unit Top
		{
			get
			{
				return this.top ?? 0;
			}
			set
			{
				this.top = value;
				this.EnsureTopBottom();
			}
		}

		Unit? bottom;
		public Unit Bottom
		{
			get
			{
				return this.bottom ?? 0;
			}
			set
			{
				this.bottom = value;
				this.EnsureTopBottom();
			}

		}

		private void EnsureTopBottom()
		{
			if (this.top.HasValue &&
				this.bottom.HasValue &&
				(float?)this.top > (float?)this.bottom)
			{
				var t = this.top.Value;
				this.top = this.bottom;
				this.bottom = t;
			}
		}

		public Unit Width
		{
			get
			{
				// Unset edges count as 0 in this calculation.
				return (float)this.Right - (float)this.Left;
			}
		}

		public Unit Height
		{
			get
			{
				return (float)this.Bottom - (float)this.Top;
			}
		}

		#endregion

		#region Methods

		public PDFRectangle Clone()
		{
			// The copy is built from the getters, so unset edges become explicit zeros in it.
			return new PDFRectangle(this.Left, this.Top, this.Right, this.Bottom);
		}

		#endregion
	}
}
