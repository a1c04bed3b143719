/*
 * Builds the row header tree the same way column headers do: AddRow sets the child's parent, a
 * level one deeper, its index and its sibling links.
 */
using System;
using TorveNor.Design.Report;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public class RowHeaderInfo : HeaderInfo
	{
		public int AddRow(RowHeaderInfo row)
		{
			row.Parent = this;
			row.Level = this.Level + 1;
			row.Index = this.Children.Count;
			this.Children.Add(row);
			if (row.Index > 0)
			{
				row.Previous = this.Children[row.Index - 1];
				this.Children[row.Index - 1].Next = row;
			}
			return row.Index;
		}
	}
}
