/*
 * Holds the top-level node array that a relations tree is rendered from.
 */
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Mvc.Host.Models.Tree;

namespace ZalvoVia.Mvc.Host.Models
{
    public class RelationsTreeModel
    {
        private IHtmlNodeModel[] nodes;
        public IHtmlNodeModel[] Nodes
        {
            get { return nodes; }
            set { nodes = value; }
        }
   
    }
}
