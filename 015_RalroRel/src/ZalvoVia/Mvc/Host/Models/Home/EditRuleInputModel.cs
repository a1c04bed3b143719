/*
 * Carries a context id and a context provider node model for editing a rule.
 */
using System.Web;
using ZalvoVia.Mvc.Host.Helpers;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class EditRuleInputModel
    {
        public string ContextId { get; set; }
        public Models.PropertyGrid.ContextProviderNodeModel NodeModel { get; set; }
    }

}
