/*
 * Root node model for a data definition tree, built from a session id and description type with an
 * empty string as the tree model's second argument.
 */
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Tree;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Data.Descriptions;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    public sealed class RootDataDefinitionNodeModel : HtmlNodeModelBase<DataDefinitionTreeModel>
    {
        public RootDataDefinitionNodeModel(string sessionId, DataDescriptionType descriptionType)
            : base(new DataDefinitionTreeModel(sessionId, string.Empty, descriptionType))
        {
        }
    }
}
