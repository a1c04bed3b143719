/*
 * Tree model with no nodes: every read of Nodes returns a new empty array.
 */
using ZalvoVia.Mvc.Host.Models.Tree;

namespace ZalvoVia.Mvc.Host.Tree
{
    public sealed class DummyTreeModel : IHtmlTreeModel
    {
        public DummyTreeModel()
        {
        }

        public IHtmlNodeModel[] Nodes
        {
            get { return new IHtmlNodeModel[0]; }
        }
    }
}
