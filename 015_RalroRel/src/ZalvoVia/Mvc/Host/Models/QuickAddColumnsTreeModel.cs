/*
 * Defines a quick-add columns tree model whose node list is empty, a node model wrapping that
 * tree, and an empty category class.
 */
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Mvc.Host.Models.Tree;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Comunication;

namespace ZalvoVia.Mvc.Host.Models
{
    public sealed class QuickAddColumnsTreeModel : IHtmlTreeModel
    {
        private IHtmlNodeModel[] nodes;

        public QuickAddColumnsTreeModel(string reportContextId)
        {
            this.nodes = new IHtmlNodeModel[0];
        }

        /// <summary>
        /// Returns the same empty array instance on each read.
        /// </summary>
        public IHtmlNodeModel[] Nodes { get { return nodes; } }
    }

    public class QuickAddColumnsNodeModel : HtmlNodeModelBase<QuickAddColumnsTreeModel>
    {
		public QuickAddColumnsNodeModel(string reportContextId) : base(new QuickAddColumnsTreeModel(reportContextId)) { }
	}

    public class ColumnsCategoryNode {}
}
