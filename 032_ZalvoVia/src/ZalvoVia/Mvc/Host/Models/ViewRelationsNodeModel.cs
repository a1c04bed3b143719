/*
 * Tree node for one relation. It is labelled like "[Account relation] --Manager--> [Group] Sales",
 * and its own tree model is rooted at the relation's target. Expanding the node then lists that
 * target's relations.
 */
using TorveNor.ServiceLayer.Services.Relations;
using System;
using ZalvoVia.Mvc.Host.Tree;

namespace ZalvoVia.Mvc.Host.Models
{
    public sealed class ViewRelationsNodeModel : HtmlNodeModelBase<ViewRelationsTreeModel>
    {
        public ViewRelationsNodeModel(ViewRelationsActionSourceType sourceRelationType, string relationName,
            ViewRelationsActionSourceType sourceType, string sourceId, string sourceName)
            : base(new ViewRelationsTreeModel(sourceType, sourceId))
        {
            this.Label = String.Format("[{0} relation] --{3}--> [{1}] {2}"
                , sourceRelationType, sourceType, sourceName, relationName);
        }
    }
}
