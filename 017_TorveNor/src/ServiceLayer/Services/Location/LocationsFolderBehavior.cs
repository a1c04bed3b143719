/*
 * Behavior of the system folder that holds all locations. It keeps the base system-folder actions
 * and adds Add Location for accounts that hold the portal administrator right or CanAdd on this
 * folder. The action opens an empty LocationParams form, and SaveLocation turns the result into a
 * new location folder plus an address owned by it.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Location
{
    public class LocationsFolderBehavior : SystemFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null result from the base is treated as an empty list.
            var possibleActions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
            Account account = UserContextHolder.GetCurrent().GetAccount();
            if (account.GetUserRights<PortalAdministratorModuleRight>() != null ||
                FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, account, FolderPermission.CanAdd))
            {
                possibleActions.Add((new EditObjectAction(typeof(LocationParams), "Add Location", "To add Location", "Add Location",
                                                  new LocationParams(), null, SaveLocation) { DisplayType = ActionDisplayType.Primary, OkActionName = "SAVE", CancelActionName = null }));
            }

            return possibleActions.ToArray();
        }

        /// <summary>
        /// Creates the location folder first because its returned ID is the OwnerID that links the
        /// new Address to it. The Address is then built from the form's text fields and that ID.
        /// </summary>
        private void SaveLocation(AbstractUserContext usercontext, object obj)
        {
            LocationParams locationParams = (LocationParams) obj;
            Location newLocation = new Location();
            LocationHelper.PopulateLocationFromLocationParams(newLocation, locationParams);

            string folderId = LocationService.Instance.Create(usercontext, newLocation.LocationName, null, "LOCATIONS_SYSTEM_FOLDER", newLocation);

            Organization.Address address = new Address() {
                AddressLine1 = locationParams.AddressLine1,
                AddressLine2 = locationParams.AddressLine2,
                City = locationParams.City,
                Country = locationParams.Country,
                PostalCode = locationParams.PostalCode,
                State = locationParams.State,
                TypeOfAddress = locationParams.TypeOfAddress,
                OwnerID = folderId
            };

            AddressService.Instance.Save(usercontext, address);
        }
    }
}
