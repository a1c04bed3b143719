/*
 * Describes one row or column header as a node in a tree, with its layout box, child headers,
 * sibling links and the cells it owns. The Update methods move layout: UpdatePosition shifts a
 * header and its whole subtree, UpdateNext shifts every later sibling, and UpdateParent grows each
 * ancestor and shifts the siblings after it.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Report;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Report.Matrix;
using System.Web;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public class HeaderInfo
	{
		public int Index { get; set; }
		public int Level { get; set; }
		private bool isCollapsed, hasCollapsedChildren;

		public double X
		{
			get;
			set;
		}

		public double Y
		{
			get;
			set;
		}

		public double Width
		{
			get;
			set;
		}

		public double Height
		{
			get;
			set;
		}

		public double MinWidth
		{
			get;
			set;
		}

		public double MinHeight
		{
			get;
			set;
		}

		public bool ShowRemoveControl
		{
			get;
			set;
		}

		public DataDimension Dimension { get; set; }

		public MatrixInfo Owner { get; set; }

		public HeaderInfo Parent { get; set; }

		public HeaderInfo Next { get; set; }

		public HeaderInfo Previous { get; set; }

		public List<HeaderInfo> Children { get; protected set; }

		public HeaderInfo()
		{
			this.Children = new List<HeaderInfo>();
			this.Cells = new List<CellInfo>();
			this.Level = 0;
		}

		public Boolean IsCellCollapser { get; set; }

		public Boolean HasChildren
		{
			get
			{
				return this.Children.Count > 0;
			}
		}

		public bool IsCollapsable
		{
			get
			{
				// Collapsing needs at least two children, while HasChildren needs only one.
				return this.Children.Count > 1;
			}
		}

		public bool IsCollapsed
		{
			get
			{
				return this.isCollapsed;
			}
			protected set
			{
				if (this.isCollapsed != value)
				{
					this.isCollapsed = value;
					
				}
			}
		}

		public bool HasCollapsedChildern
		{
			get
			{
				return this.hasCollapsedChildren;
			}
			protected set
			{
				if (this.hasCollapsedChildren != value)
				{
					this.hasCollapsedChildren = value;
					
				}
			}
		}

		public List<CellInfo> Cells
		{
			get;
			protected set;
		}

		public String Caption { get; set; }

		public Int32 Id { get; set; }

		internal void UpdateNext(double offsetX, double offsetY)
		{
			HeaderInfo next = this.Next;
			while (next != null)
			{
				// Each later sibling moves together with its whole subtree, because UpdatePosition
				// recurses into the children.
				next.UpdatePosition(offsetX, offsetY);
				next = next.Next;
			}
		}

		internal void UpdatePosition(double offsetX, double offsetY)
		{
			this.X += offsetX;
			this.Y += offsetY;

			foreach (HeaderInfo child in this.Children)
				child.UpdatePosition(offsetX, offsetY);
		}

		internal void UpdateParent(double offsetX, double offsetY)
		{
			HeaderInfo parent = this.Parent;
			while (parent != null)
			{
				// For example, if a header grows 20 wide, each ancestor's Width grows 20 and the
				// headers after that ancestor move 20 to the right, level by level up to the root.
				parent.Width += offsetX;
				parent.Height += offsetY;
				parent.UpdateNext(offsetX, offsetY);
				parent = parent.Parent;
			}
		}
	}
}
