/*
 * Tree node for the report toolbox's column category. Both constructors wrap a new
 * ColumnCategoryModel built from the report context id and set the label to Columns.
 * IsCategoryNode is true unless the caller passes false.
 */
using ZalvoVia.Mvc.Host.Tree;

namespace ZalvoVia.Mvc.Host.Report.ToolBox
{
	public class ColumnsCategoryNode : HtmlNodeModelBase<ColumnCategoryModel>
	{
		public ColumnsCategoryNode(string reportContextId) : base(new ColumnCategoryModel(reportContextId))
		{
			Label = "Columns";
			IsCategoryNode = true;
		}

		public ColumnsCategoryNode(string reportContextId, bool isCategoryNode) : base(new ColumnCategoryModel(reportContextId))
		{
			Label = "Columns";
			IsCategoryNode = isCategoryNode;
		}
		public bool IsCategoryNode { get; set; }
	}
}
