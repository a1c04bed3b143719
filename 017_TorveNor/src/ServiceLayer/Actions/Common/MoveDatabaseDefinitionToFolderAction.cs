/*
 * Configures a move-to-folder action whose folder picker is restricted by a search filter meant
 * for database definitions; the move itself is inherited unchanged.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{


    [DataContract]
    public class MoveDatabaseDefinitionToFolderAction : MoveEntityToFolderAction
    {
        public MoveDatabaseDefinitionToFolderAction(string entityId, string entityType, string category, string description = null): base(entityId, entityType, category, description)
        {
            // Replaces the filter list with one entry, the filter type's full name, which the
            // picker uses to decide which folders are offered.
            this.Filters = new []{ typeof(Services.SearchFilters.MoveDatabaseDefinitionToFolderFilter).FullName };
        }
    }
}
