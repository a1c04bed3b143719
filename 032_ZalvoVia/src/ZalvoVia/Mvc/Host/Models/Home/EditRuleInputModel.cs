/*
 * Carries a context id together with its property-grid node model for rule editing.
 */
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class EditRuleInputModel
    {
        public string ContextId { get; set; }
        public ContextProviderNodeModel NodeModel { get; set; }
    }
}
