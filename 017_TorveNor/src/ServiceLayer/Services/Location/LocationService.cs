/*
 * Registered service for locations. It resolves through the service registry, seeds a default
 * location on first start, and answers queries by name, ID, default flag or for all rows straight
 * from the ORM. Each location is a folder under LOCATIONS_SYSTEM_FOLDER whose extension data is a
 * Location, so changes go through the base class's folder methods: FetchData, SaveFolderWithData
 * and DeleteFolderWithData. Deleting a location flagged default is refused.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using System;
using System.Security;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Location
{
    [AutoRegisterService("Location", typeof(ILocationService))]
    [RegisterUser]
    public class LocationService : BaseExtensibleFolderService<Location, LocationFolderBehavior>, ILocationService
    {
        /// <summary>
        /// Fetches the registered ILocationService, with a new LocationService as the factory;
        /// callers cast it when they need the concrete type.
        /// </summary>
        public static new ILocationService Instance => ServicesHolder.GetService<ILocationService>(() => new LocationService());

        private static Log log = new Log("Service Layer");

        /// <summary>
        /// Runs only when no Location rows exist at all, so it seeds once and later starts leave
        /// the data alone. The seed works Monday to Friday, 09:00 to 17:00, with common hours. It
        /// is flagged default, takes the server's standard time zone name, and gets an empty
        /// address owned by the new folder.
        /// </summary>
        public override void Initialize()
        {
            if (orm.Fetch(typeof(Location), false, false).Length == 0)
            {
                Location location = new Location();

                location.LocationName = "Default Location";

                location.IsWorkingMonday = true;
                location.IsWorkingTuesday = true;
                location.IsWorkingWednesday = true;
                location.IsWorkingThursday = true;
                location.IsWorkingFriday = true;
                location.IsWorkingSaturday = false;
                location.IsWorkingSunday = false;

                // Only the time part matters; 1 January of year 1 is just the date a DateTime
                // needs.
                location.StartTimeMonday = new DateTime(1, 1, 1, 9, 0, 0);
                location.StartTimeTuesday = new DateTime(1, 1, 1, 9, 0, 0);
                location.StartTimeWednesday = new DateTime(1, 1, 1, 9, 0, 0);
                location.StartTimeThursday = new DateTime(1, 1, 1, 9, 0, 0);
                location.StartTimeFriday = new DateTime(1, 1, 1, 9, 0, 0);
                location.StartTimeSaturday = new DateTime(1, 1, 1, 9, 0, 0);
                location.StartTimeSunday = new DateTime(1, 1, 1, 9, 0, 0);

                location.EndTimeMonday = new DateTime(1, 1, 1, 17, 0, 0);
                location.EndTimeTuesday = new DateTime(1, 1, 1, 17, 0, 0);
                location.EndTimeWednesday = new DateTime(1, 1, 1, 17, 0, 0);
                location.EndTimeThursday = new DateTime(1, 1, 1, 17, 0, 0);
                location.EndTimeFriday = new DateTime(1, 1, 1, 17, 0, 0);
                location.EndTimeSaturday = new DateTime(1, 1, 1, 17, 0, 0);
                location.EndTimeSunday = new DateTime(1, 1, 1, 17, 0, 0);

                location.IsBusinessTimeCommon = true;
                location.CommonStartTime = new DateTime(1, 1, 1, 9, 0, 0);
                location.CommonEndTime = new DateTime(1, 1, 1, 17, 0, 0);
                location.IsDefault = true;

                location.Timezone = TimeZone.CurrentTimeZone.StandardName;

                // Create returns the new folder ID, which then becomes the owner of the default
                // address.
                var result = Instance.Create(UserContextHolder.GetCurrent(), location.LocationName, "This is the default location", "LOCATIONS_SYSTEM_FOLDER", location);
                Organization.Address defaultAddress = new Organization.Address();
                Organization.AddressService.Instance.AddAddress(UserContextHolder.GetCurrent(), defaultAddress, result);
            }
        }

        /// <summary>
        /// Does nothing for an unknown ID; otherwise it sets IsDefault on this location's data and
        /// saves the folder.
        /// </summary>
        public void SetDefaultLocation(AbstractUserContext usercontext, string locationID)
        {
            log.Debug("Set location default - {0}", locationID);
            if (this.Exists(usercontext, locationID))
            {
                var location = this.GetByID(usercontext, locationID).GetExtensionData<Location>();
                location.IsDefault = true;
                this.SaveFolderWithData(usercontext, locationID, location);
            }
        }

        /// <summary>
        /// Queries the is_default column directly and returns the first match, or null when no row
        /// is flagged.
        /// </summary>
        public Location GetDefaultLocation(AbstractUserContext userContext)
        {
            ORM<Location> orm = new ORM<Location>();
            var result = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("is_default", QueryMatchType.Equals, true) }, false, false);
            if (result.Length > 0) return result[0];
            return null;
        }

        public void DeleteLocation(AbstractUserContext usercontext, string entityid)
        {
            // Reads the stored flag before deleting the folder and its data; the default location
            // raises InvalidOperationException and stays in place.
            if (Instance.FetchData(usercontext, entityid).IsDefault) throw new InvalidOperationException("Cannot delete a default location");
            Instance.DeleteFolderWithData(usercontext, entityid);
        }

        /// <summary>
        /// Exact match on location_name. It returns the first hit or null, and a null name throws
        /// ArgumentNullException before any query runs.
        /// </summary>
        public Location GetLocationByName(AbstractUserContext userContext, string locationName)
        {
            if (locationName == null)
                throw new ArgumentNullException("locationName");
            log.Debug("Get location by name {0}", locationName);

            ORM<Location> orm = new ORM<Location>();
            Location[] locations = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("location_name", QueryMatchType.Equals, locationName) }, false, false);

            if (locations.Length > 0)
                return locations[0];
            else
                return null;
        }

        /// <summary>
        /// Same pattern as GetLocationByName, but filtering on entity_id; a null array from the ORM
        /// is also treated as no match.
        /// </summary>
        public Location GetLocationByID(AbstractUserContext userContext, string locationId)
        {
            if (locationId == null)
                throw new ArgumentNullException("locationId");

            log.Debug("Get location for the id {0}", locationId);

            var orm = new ORM<Location>();
            Location[] locations = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_id", QueryMatchType.Equals, locationId) }, false, false);
            if (locations != null && locations.Length > 0)
                return locations[0];
            else
                return null;
        }

        /// <summary>
        /// Returns every Location row from the ORM, with no per-user filtering.
        /// </summary>
        public Location[] GetLocations(AbstractUserContext userContext)
        {
            log.Debug("Get all locations");
            var orm = new ORM<Location>();
            return orm.Fetch(false, false);
        }
    }
}
