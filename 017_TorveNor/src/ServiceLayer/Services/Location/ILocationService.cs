/*
 * Service contract for locations, built on the generic extensible-folder service for Location and
 * marked as needing an authenticated caller. It adds default-location handling, guarded deletion,
 * and lookups by name, by ID and for all locations; LocationService implements it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Location
{
    [ServiceEntityDefinition(typeof(Location))]
    [AuthenticatedService()]
    public interface ILocationService: IExtensibleFolderService<Location>
    {
        void SetDefaultLocation(AbstractUserContext usercontext, string locationID);
        Location GetDefaultLocation(AbstractUserContext userContext);
        void DeleteLocation(AbstractUserContext usercontext, string entityid);
        Location GetLocationByName(AbstractUserContext userContext, string locationName);
        Location GetLocationByID(AbstractUserContext userContext, string entityid);
        Location[] GetLocations(AbstractUserContext userContext);
    }
}
