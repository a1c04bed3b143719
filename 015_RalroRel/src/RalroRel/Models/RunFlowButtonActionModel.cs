/*
 * Request data for a run-flow button: the entity, its folder and the page name.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace RalroRel.Models
{
    public class RunFlowButtonActionModel
    {
        public string EntityId { get; set; }
        public string FolderId { get; set; }
        public string PageName { get; set; }

    }
}
