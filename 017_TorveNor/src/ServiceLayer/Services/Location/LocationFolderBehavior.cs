/*
 * Controls how a single location folder behaves in the tree: its type name, its action list, its
 * extension-data type and an HTML summary of its work week. GetFolderActions loads the folder's
 * Location data and first address into a LocationParams, which the Edit action shows as a form. On
 * save, EditLocation writes the form back through LocationHelper into the Location and the Address
 * and persists both. Which actions appear depends on the current account's effective folder
 * permissions, and the portal administrator right grants all of them. Delete goes through
 * LocationService, which refuses the default location.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;

namespace TorveNor.ServiceLayer.Services.Location
{
    public class LocationFolderBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// Location folders are not offered as recent items.
        /// </summary>
        public override bool CanBeRecent => false;

        /// <summary>
        /// Short name used in the navigation action's label, giving for example "Go To Location :
        /// Head Office".
        /// </summary>
        public override string GetFolderShortTypeName(Folder.Folder f)
        {
            return "Location";
        }

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Pre-fills the edit form. The Location extension data supplies the schedule, and only
            // the first address owned by this folder ID is shown; with no address the form keeps
            // its own fresh AddressId.
            var locationData = folder.GetExtensionData<Location>();
            var address = AddressService.Instance.GetAllAddressesForOwner(UserContextHolder.GetCurrent(), folder.FolderID).FirstOrDefault();
            var locationParams = new LocationParams { FolderID = folder.FolderID, LocationName = folder.EntityName };
            LocationHelper.PopulateLocationParamsFromLocation(locationParams, locationData);
            if (address != null)
                LocationHelper.PopulateLocationParamsWithAddress(locationParams, address);

            Account account = UserContextHolder.GetCurrent().GetAccount();
            // Permissions are read with a system context, so the lookup is not limited by the
            // caller's rights; the account ID decides whose effective permissions come back.
            FolderPermission permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, account.AccountID);
            // Holding the portal administrator module right makes both the edit and the view flags
            // below true, whatever the folder permissions say.
            bool writePermissions = account.GetUserRights<Administration.PortalAdministratorModuleRight>() != null;
            // Flag test: masking permissions with CanEdit and comparing the result to CanEdit is
            // true only when every bit of CanEdit is present. A permission set holding only
            // CanView therefore gives false here.
            bool modifyPermissions = (int)FolderPermission.CanEdit == (int)((int)FolderPermission.CanEdit & (int)permissions) || writePermissions;
            bool viewPermissions = (int)FolderPermission.CanView == (int)((int)FolderPermission.CanView & (int)permissions) || writePermissions;
            var possibleActions = new List<BaseActionType>();
            // Editors get the proposed Import/Export actions, then Add Holiday, Edit, Delete and
            // the project actions, in that order.
            if (modifyPermissions)
            {
                // Only proposed actions in the Import/Export category pass through; all other
                // proposed actions are dropped.
                foreach (var action in proposedActions.Where(p => p != null && p.Category == "Import/Export"))
                {
                    if (action != null)
                        possibleActions.Add(action);
                }
                possibleActions.Add(new AddEntityAction(typeof(Holiday), "Add Holiday", "Adds Holiday", "Add Holiday") { DisplayType = ActionDisplayType.Primary });
                // Edit shows locationParams as a form with no cancel button; SAVE runs
                // EditLocation with the edited object.
                possibleActions.Add((new EditObjectAction(typeof(LocationParams), "Edit", "Edits the location", "Edit Location",
                                                  locationParams, null, EditLocation) { DisplayType = ActionDisplayType.Primary, OkActionName = "SAVE", CancelActionName = null }));
                // Asks for confirmation, then calls DeleteLocation; the service throws
                // InvalidOperationException if this is the default location.
                possibleActions.Add(new YesNoAction("Delete", "Deletes location", DeleteLocation,
                    "Delete Location", "Are you sure you want to delete this location?") { DisplayType = ActionDisplayType.Primary });
                AddDesignerRepositoryActions(possibleActions, folder);
            }

            // Viewers get the default grid action, which opens the folder, refreshes nothing and
            // cannot be applied to a group.
            if (viewPermissions)
                possibleActions.Add(new NavigateToFolderAction("Go To " + folder.GetFolderBehavior().GetFolderShortTypeName(folder) + " : " + folder.EntityName, "Goes to selected folder", null, folder.FolderID) { RefreshScope = ActionRefreshScope.None, IsDefaultGridAction = true, AllowGroupActions = false });

            return possibleActions.ToArray();
        }

        /// <summary>
        /// Adds one project action, and only when the repository settings enable these actions. The
        /// action is Remove when the folder already belongs to a module resource and Add otherwise.
        /// Both run a flow given by a fixed ID, passing the folder's key and type name as inputs.
        /// </summary>
        private void AddDesignerRepositoryActions(List<BaseActionType> actions, Folder.Folder folder)
        {
            if (ModuleSettingsAccessor<Decisions.DesignerRepository.Client.Service.DesignerRepositorySettings>.GetSettings().ShowRepositoryActions)
            {
                // A non-null result means the folder is already in a project; its ModuleName
                // labels the action and is passed to the flow.
                var moduleResource = RenroNix.ModuleResource.GetModuleResources(folder.FolderID, folder.GetType().FullName);
                if (moduleResource != null)
                {
                    actions.Add(new RunFlowWithDataAction($"Remove from Project [{moduleResource.ModuleName}]",
                        "Remove From Project",
                        "Import/Export",
                        "9a71c902-0861-11e6-bf74-2c56dc3a68d2",
                        new DataPair[] {
                            new DataPair("entityId", ORMPrimaryKeyFieldAttribute.GetKeyOnObject(folder)),
                            new DataPair("typeName", folder.GetType().FullName),
                            new DataPair("moduleName", moduleResource.ModuleName) },
                        false)
                    { RefreshScope = ActionRefreshScope.Tree });
                }
                else
                {

                    actions.Add(new RunFlowWithDataAction("Add To Project",
                        "Add To Project",
                        "Import/Export",
                        "ff663d06-2849-4c62-9d9e-15d85b7a576c",
                        new DataPair[] {
                            new DataPair("id", ORMPrimaryKeyFieldAttribute.GetKeyOnObject(folder)),
                            new DataPair("typeName", folder.GetType().FullName) },
                        false));
                }
            }
        }

        /// <summary>
        /// Target of the Delete confirmation; it goes through the service instance so the
        /// default-location check applies.
        /// </summary>
        private void DeleteLocation(AbstractUserContext usercontext, string entityid)
        {
            LocationService.Instance.DeleteLocation(usercontext, entityid);
        }

        /// <summary>
        /// Delegates to the service, which sets IsDefault on this location only when the ID exists.
        /// </summary>
        private void SetDefault(AbstractUserContext usercontext, string entityid)
        {
            LocationService.Instance.SetDefaultLocation(usercontext, entityid);
        }

        /// <summary>
        /// Save handler for the Edit form. It reloads the stored Location and Address and overlays
        /// the form values, then saves in order: the folder name, the folder data, and the address
        /// owned by the location's EntityId. The folder name is set from LocationName so the tree
        /// label follows a renamed location.
        /// </summary>
        private void EditLocation(AbstractUserContext usercontext, object obj)
        {
            LocationParams locationParams = (LocationParams) obj;
            Location editLocation = LocationService.Instance.FetchData(usercontext, locationParams.FolderID);
            // The address is looked up by the AddressId that GetFolderActions copied into the
            // form.
            Address editAddress = AddressService.Instance.GetByID(usercontext, locationParams.AddressId);
            LocationHelper.PopulateLocationFromLocationParams(editLocation, locationParams);
            LocationHelper.PopulateAddressFromLocationParams(editAddress, locationParams);
            LocationService.Instance.SetNameAndDescription(usercontext, editLocation.EntityId, editLocation.LocationName, null);
            LocationService.Instance.SaveFolderWithData(usercontext, editLocation.EntityId, editLocation);
            AddressService.Instance.UpdateAddress(usercontext, editAddress, editLocation.EntityId);
        }

        /// <summary>
        /// Declares Location as the extension data type for these folders.
        /// </summary>
        public override Type GetFolderExtensionDataType()
        {
            return typeof(Location);
        }

        /// <summary>
        /// Always returns the HTML summary from BuildLocationDescription, for headers and other
        /// places alike.
        /// </summary>
        public override string GetFolderEntityDescription(Folder.Folder f, string currentDescription, bool forHeader)
        {
            return BuildLocationDescription(f);
        }

        /// <summary>
        /// Builds an HTML page with the name and one line per worked day. The folder name is
        /// HTML-encoded, with "n/a" when null, and times come from ToShortTimeString, so they
        /// follow the current culture. Example: with IsBusinessTimeCommon true and common hours
        /// 09:00 to 17:00, a worked Monday in an en-US culture renders as "Monday: 9:00 AM to 5:00
        /// PM", whatever StartTimeMonday holds.
        /// </summary>
        private string BuildLocationDescription(Folder.Folder f)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<html><body>");
            builder.Append("<p><span style=\"font-weight:bold\">Name: </span><span>");
            builder.Append(System.Net.WebUtility.HtmlEncode(f.EntityName ?? "n/a"));
            builder.Append("</span></p>");
            Location location = f.GetExtensionData<Location>();
            // Each day block follows the same pattern: skip unless that day's flag is set, then
            // use the common pair or that day's own pair.
            if (location.IsWorkingMonday)
            {
                builder.Append("<p><span style=\"font-weight:bold\">Monday: </span>");
                builder.AppendFormat("<span>{0} to {1}</span>",
                    location.IsBusinessTimeCommon ? location.CommonStartTime.ToShortTimeString() : location.StartTimeMonday.ToShortTimeString(),
                    location.IsBusinessTimeCommon ? location.CommonEndTime.ToShortTimeString() : location.EndTimeMonday.ToShortTimeString());
                builder.Append("</p>");
            }

            if (location.IsWorkingTuesday)
            {
                builder.Append("<p><span style=\"font-weight:bold\">Tuesday: </span>");
                builder.AppendFormat("<span>{0} to {1}</span>",
                    location.IsBusinessTimeCommon ? location.CommonStartTime.ToShortTimeString() : location.StartTimeTuesday.ToShortTimeString(),
                    location.IsBusinessTimeCommon ? location.CommonEndTime.ToShortTimeString() : location.EndTimeTuesday.ToShortTimeString());
                builder.Append("</p>");
            }

            if (location.IsWorkingWednesday)
            {
                builder.Append("<p><span style=\"font-weight:bold\">Wednesday: </span>");
                builder.AppendFormat("<span>{0} to {1}</span>",
                    location.IsBusinessTimeCommon ? location.CommonStartTime.ToShortTimeString() : location.StartTimeWednesday.ToShortTimeString(),
                    location.IsBusinessTimeCommon ? location.CommonEndTime.ToShortTimeString() : location.EndTimeWednesday.ToShortTimeString());
                builder.Append("</p>");
            }

            if (location.IsWorkingThursday)
            {
                builder.Append("<p><span style=\"font-weight:bold\">Thursday: </span>");
                builder.AppendFormat("<span>{0} to {1}</span>",
                    location.IsBusinessTimeCommon ? location.CommonStartTime.ToShortTimeString() : location.StartTimeThursday.ToShortTimeString(),
                    location.IsBusinessTimeCommon ? location.CommonEndTime.ToShortTimeString() : location.EndTimeThursday.ToShortTimeString());
                builder.Append("</p>");
            }

            if (location.IsWorkingFriday)
            {
                builder.Append("<p><span style=\"font-weight:bold\">Friday: </span>");
                builder.AppendFormat("<span>{0} to {1}</span>",
                    location.IsBusinessTimeCommon ? location.CommonStartTime.ToShortTimeString() : location.StartTimeFriday.ToShortTimeString(),
                    location.IsBusinessTimeCommon ? location.CommonEndTime.ToShortTimeString() : location.EndTimeFriday.ToShortTimeString());
                builder.Append("</p>");
            }

            if (location.IsWorkingSaturday)
            {
                builder.Append("<p><span style=\"font-weight:bold\">Saturday: </span>");
                builder.AppendFormat("<span>{0} to {1}</span>",
                    location.IsBusinessTimeCommon ? location.CommonStartTime.ToShortTimeString() : location.StartTimeSaturday.ToShortTimeString(),
                    location.IsBusinessTimeCommon ? location.CommonEndTime.ToShortTimeString() : location.EndTimeSaturday.ToShortTimeString());
                builder.Append("</p>");
            }

            // Days are written Monday to Sunday; a location with no worked days gets only the name
            // paragraph.
            if (location.IsWorkingSunday)
            {
                builder.Append("<p><span style=\"font-weight:bold\">Sunday: </span>");
                builder.AppendFormat("<span>{0} to {1}</span>",
                    location.IsBusinessTimeCommon ? location.CommonStartTime.ToShortTimeString() : location.StartTimeSunday.ToShortTimeString(),
                    location.IsBusinessTimeCommon ? location.CommonEndTime.ToShortTimeString() : location.EndTimeSunday.ToShortTimeString());
                builder.Append("</p>");
            }
            builder.Append("</body></html>");
            return builder.ToString();
        }
    }
}
