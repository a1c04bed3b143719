/*
 * Node model that wraps a DataDefinitionTreeModel built from the session id, an empty string and
 * the description type.
 */
using ZalvoVia.Mvc.Host.Tree;
using TorveNor.Utilities.Data;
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
