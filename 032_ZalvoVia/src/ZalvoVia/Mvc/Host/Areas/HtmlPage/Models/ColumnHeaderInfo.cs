/*
 * Builds the column header tree: AddColumn attaches a child, sets its Level one deeper and links
 * it to the previous sibling.
 */
using System;
using TorveNor.Design.Report;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;


namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public class ColumnHeaderInfo : HeaderInfo
	{
		public ColumnHeaderInfo()
		{
		}

		public int AddColumn(ColumnHeaderInfo column)
		{
			column.Parent = this;
			column.Level = this.Level + 1;
			// Index is the child count before adding, so the third child gets 2 and links to
			// Children[1].
			column.Index = this.Children.Count;
			this.Children.Add(column);
			if (column.Index > 0)
			{
				column.Previous = this.Children[column.Index - 1];
				this.Children[column.Index - 1].Next = column;
			}
			return column.Index;
		}
	}
}
