using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Location
{
    /// <summary>
    /// Location service. It also carries every folder service operation.
    /// </summary>
    [ServiceContract]
    public interface ILocationService : IExtensibleFolderService<Location>, IFolderService
    {
        /// <summary>
        /// Will set the given location as the default Location.
        /// </summary>
        /// <param name="locationID">The ID of the Location to set default</param>
        [OperationContract]
        void SetDefaultLocation(AbstractUserContext usercontext, String locationID);

        /// <summary>
        /// Returns the current default Location instance
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        Location GetDefaultLocation(AbstractUserContext usercontext);

        /// <summary>
        /// Delete the entity with the given Id
        /// </summary>
        /// <param name="usercontext">User Context who deleted/requested.</param>
        /// <param name="entityid">Unique Id of the entity to be deleted, this cascades down to any child entities</param>
        [OperationContract]
        void DeleteLocation(AbstractUserContext usercontext, string entityid);

        /// <summary>
        /// Looks a location up by name.
        /// </summary>
        [OperationContract]
        Location GetLocationByName(AbstractUserContext userContext, string locationName);

        /// <summary>
        /// Looks a location up by id.
        /// </summary>
        [OperationContract]
        Location GetLocationByID(AbstractUserContext userContext, string locationId);

        /// <summary>
        /// Returns all locations.
        /// </summary>
        [OperationContract]
        Location[] GetLocations(AbstractUserContext userContext);
    }
}
