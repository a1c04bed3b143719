/*
 * Invisible tree root with an empty label, whose model loads the direct relations of the given
 * source.
 */
using TorveNor.ServiceLayer.Services.Relations;
using ZalvoVia.Mvc.Host.Tree;

namespace ZalvoVia.Mvc.Host.Models
{
    public sealed class ViewRelationsRootNodeModel : HtmlNodeModelBase<ViewRelationsTreeModel>
    {
        public ViewRelationsRootNodeModel(ViewRelationsActionSourceType sourceType, string sourceId)
            : base(new ViewRelationsTreeModel(sourceType, sourceId))
        {
            Label = string.Empty;
        }
    }
}
