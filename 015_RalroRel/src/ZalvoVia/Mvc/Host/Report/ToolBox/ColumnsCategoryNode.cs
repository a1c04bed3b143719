/*
 * Tree node labelled "Columns" whose model is a ColumnCategoryModel built from the report context
 * id. The one-argument constructor marks it as a category node, and the two-argument form lets the
 * caller choose.
 */
using ZalvoVia.Mvc.Host.Tree;

namespace ZalvoVia.Mvc.Host.Report.ToolBox
{
	public class ColumnsCategoryNode : HtmlNodeModelBase<ColumnCategoryModel>
	{
		public ColumnsCategoryNode(string reportContextId) : base(new ColumnCategoryModel(reportContextId))
		{
			this.Label = "Columns";
			this.IsCategoryNode = true;
		}

		public ColumnsCategoryNode(string reportContextId, bool isCategoryNode) : base(new ColumnCategoryModel(reportContextId))
		{
			this.Label = "Columns";
			this.IsCategoryNode = isCategoryNode;
		}

		public bool IsCategoryNode { get; set; }
	}
}
