using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Report.Matrix;
using System.Web;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	/// <summary>
	/// Holds the header trees and value cells of one matrix; each cell is also listed under its
	/// owning row and column header.
	/// </summary>
	public class MatrixInfo
	{
		
		public MatrixInfo()
		{
			this.Rows = new List<HeaderInfo>();
			this.Columns = new List<HeaderInfo>();
			this.Cells = new List<CellInfo>();
		}

		public MatrixView MatrixView { get; set; }

		public List<HeaderInfo> Rows { get; private set; }

		public List<HeaderInfo> Columns { get; private set; }

		public List<CellInfo> Cells { get; set; }

		public ColumnHeaderInfo BuildColumn(String caption, DataDimension dimension)
		{
			// Id comes from the dimension's hash code, so headers built from the same dimension
			// share an Id.
			return new ColumnHeaderInfo() { Owner = this, Dimension = dimension, Id = dimension.GetHashCode(), Caption = caption };
		}

		public RowHeaderInfo BuildRow(String caption, DataDimension dimension)
		{
			return new RowHeaderInfo() { Owner = this, Dimension = dimension, Id = dimension.GetHashCode(), Caption = caption };
		}

		public void Clear()
		{
			this.Rows.Clear();
			this.Columns.Clear();
			this.Cells.Clear();
		}

		public void AddColumn(ColumnHeaderInfo column)
		{
			this.AddHeaderInfo(column, this.Columns);
		}

		public void AddRow(RowHeaderInfo row)
		{
			this.AddHeaderInfo(row, this.Rows);
		}

		/// <summary>
		/// Adds the cell to its owning headers' lists as well as this matrix, so header-based
		/// lookups find it; a null owner is skipped.
		/// </summary>
		public void AddCell(CellInfo cell)
		{
			if (cell.OwningColumn != null)
				cell.OwningColumn.Cells.Add(cell);

			if (cell.OwningRow != null)
				cell.OwningRow.Cells.Add(cell);

			this.Cells.Add(cell);
		}

		public void HideDimension(HeaderInfo headerInfo)
		{
			if (this.MatrixView != null)
			{
			}
		}
		/// <summary>
		/// Index is the position in the top-level list, and Previous/Next chain neighbours; e.g.
		/// the third header added gets Index 2 and links back to Index 1.
		/// </summary>
		private void AddHeaderInfo(HeaderInfo header, List<HeaderInfo> collection)
		{
			header.Index = collection.Count;
			collection.Add(header);

			if (header.Index > 0)
			{
				header.Previous = collection[header.Index - 1];
				collection[header.Index - 1].Next = header;
			}
		}

		/// <summary>
		/// Returns a list of headers associated with the rows.
		/// </summary>
		/// <param name="maxLevel">The maximum level of the rows</param>
		public List<HeaderInfo> GetAllRows(out int maxLevel)
		{
			return GetAllHeaders(this.Rows, out maxLevel);
		}

		/// <summary>
		/// Returns a list of headers associated with the columns.
		/// </summary>
		/// <param name="maxLevel">The maximum level of the columns</param>
		public List<HeaderInfo> GetAllColumns(out int maxLevel)
		{
			return GetAllHeaders(this.Columns, out maxLevel);
		}

		
		/// <summary>
		/// Breadth-first walk, so headers come out level by level, top-level first. An empty input
		/// returns an empty list and a maxLevel of 0.
		/// </summary>
		private List<HeaderInfo> GetAllHeaders(IEnumerable<HeaderInfo> headers, out int maxLevel)
		{
			maxLevel = 0;
			List<HeaderInfo> allHeaders = new List<HeaderInfo>();
			Queue<HeaderInfo> queue = new Queue<HeaderInfo>();
			foreach (HeaderInfo header in headers)
			{
				maxLevel = Math.Max(maxLevel, header.Level);
				queue.Enqueue(header);
			}
			while (queue.Count > 0)
			{
				HeaderInfo current = queue.Dequeue();
				allHeaders.Add(current);
				maxLevel = Math.Max(maxLevel, current.Level);
				if (current.Children.Count > 0)
				{
					foreach (HeaderInfo child in current.Children)
						queue.Enqueue(child);
				}
			}
			return allHeaders;
		}

		/// <summary>
		/// Returns a list of HeaderInfos in rows dimensions that do not have children.
		/// </summary>
		public List<HeaderInfo> GetFinalRows()
		{
			return GetFinalHeaders(this.Rows);
		}

		/// <summary>
		/// Returns a list of HeaderInfos in columns dimensions that do not have children.
		/// </summary>
		public List<HeaderInfo> GetFinalColumns()
		{
			return GetFinalHeaders(this.Columns);
		}

		/// <summary>
		/// Only leaf headers are returned, in breadth-first order, so a shallow leaf precedes
		/// deeper leaves of earlier branches.
		/// </summary>
		private List<HeaderInfo> GetFinalHeaders(IEnumerable<HeaderInfo> headers)
		{
			List<HeaderInfo> allHeaders = new List<HeaderInfo>();
			Queue<HeaderInfo> queue = new Queue<HeaderInfo>();
			foreach (HeaderInfo header in headers)
			{
				queue.Enqueue(header);
			}
			while (queue.Count > 0)
			{
				HeaderInfo current = queue.Dequeue();
				if (current.Children.Count == 0)
				{
					allHeaders.Add(current);
				}
				else
				{
					foreach (HeaderInfo child in current.Children)
						queue.Enqueue(child);
				}
			}
			return allHeaders;
		}

		/// <summary>
		/// Returns a list of CellInfo objects that intersect both header objects.
		/// </summary>
		public static HashSet<CellInfo> GetAllCells(HeaderInfo row, HeaderInfo column)
		{
			// Starts from the row's cells and keeps only those also under the column; an empty set
			// on either side gives an empty result.
			var cells = MatrixInfo.GetAllCells(row);
			cells.IntersectWith(MatrixInfo.GetAllCells(column));
			return cells;
		}

		/// <summary>
		/// Returns a list of all CellInfos that are below a given parent.
		/// </summary>
		public static HashSet<CellInfo> GetAllCells(HeaderInfo header)
		{
			var cells = new HashSet<CellInfo>();
			// Only virtual dimensions are collected; for any other dimension type this returns an
			// empty set.
			if (header.Dimension.DimensionType == DataDimensionType.Virtual)
			{
				// drill down all the way to the bottom
				foreach (HeaderInfo child in header.Children)
				{
					// Recurses into every child, so cells from all levels below the header are
					// gathered; the set removes duplicates.
					foreach (CellInfo cell in MatrixInfo.GetAllCells(child))
						cells.Add(cell);
				}

				foreach (CellInfo cell in header.Cells)
					cells.Add(cell);
			}
			return cells;
		}
	}
}
