/*
 * Request data for an import action: the target entity and folder, the action's unique name and
 * the file name.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace RalroRel.Models
{
    public class RunImportActionModel
    {
        public string EntityId { get; set; }
        public string FolderId { get; set; }
        public string ActionUniqueName { get; set; }
        public string FileName { get; set; }
    }
}
