/*
 * Copies values between the editable LocationParams form object and the stored Location and
 * Address entities, in both directions. GetFolderActions uses the two Params-filling methods to
 * pre-fill the edit form, and EditLocation uses the reverse ones to apply a submitted form. The
 * hours mode is the only value not copied as-is: the form holds it as SetWorkingHoursIndividually
 * and the Location holds the negation, IsBusinessTimeCommon. None of these methods saves anything;
 * callers persist the objects afterwards.
 */
using TorveNor.ServiceLayer.Services.Organization;

namespace TorveNor.ServiceLayer.Services.Location
{
    public static class LocationHelper
    {
        /// <summary>
        /// Overwrites every schedule field of location from the form, including IsDefault,
        /// LocationName and Timezone. EntityId is left untouched, so an existing location keeps its
        /// key.
        /// </summary>
        public static void PopulateLocationFromLocationParams(Location location, LocationParams locationParams)
        {
            location.Timezone = locationParams.Timezone;
            location.IsDefault = locationParams.IsDefault;
            location.LocationName = locationParams.LocationName;

            location.IsWorkingMonday = locationParams.IsWorkingMonday;
            location.IsWorkingTuesday = locationParams.IsWorkingTuesday;
            location.IsWorkingWednesday = locationParams.IsWorkingWednesday;
            location.IsWorkingThursday = locationParams.IsWorkingThursday;
            location.IsWorkingFriday = locationParams.IsWorkingFriday;
            location.IsWorkingSaturday = locationParams.IsWorkingSaturday;
            location.IsWorkingSunday = locationParams.IsWorkingSunday;

            // SetWorkingHoursIndividually = true gives IsBusinessTimeCommon = false, so
            // BuildLocationDescription then shows the per-day times.
            location.IsBusinessTimeCommon = !locationParams.SetWorkingHoursIndividually;

            // The common pair and all per-day pairs are copied whatever the mode, so switching
            // modes later still finds the other set of times.
            location.CommonStartTime = locationParams.CommonStartTime;
            location.CommonEndTime = locationParams.CommonEndTime;

            location.StartTimeMonday = locationParams.StartTimeMonday;
            location.StartTimeTuesday = locationParams.StartTimeTuesday;
            location.StartTimeWednesday = locationParams.StartTimeWednesday;
            location.StartTimeThursday = locationParams.StartTimeThursday;
            location.StartTimeFriday = locationParams.StartTimeFriday;
            location.StartTimeSaturday = locationParams.StartTimeSaturday;
            location.StartTimeSunday = locationParams.StartTimeSunday;

            location.EndTimeMonday = locationParams.EndTimeMonday;
            location.EndTimeTuesday = locationParams.EndTimeTuesday;
            location.EndTimeWednesday = locationParams.EndTimeWednesday;
            location.EndTimeThursday = locationParams.EndTimeThursday;
            location.EndTimeFriday = locationParams.EndTimeFriday;
            location.EndTimeSaturday = locationParams.EndTimeSaturday;
            location.EndTimeSunday = locationParams.EndTimeSunday;
        }

        /// <summary>
        /// Reverse of PopulateLocationFromLocationParams; FolderID and the address fields are left
        /// to the caller.
        /// </summary>
        public static void PopulateLocationParamsFromLocation(LocationParams locationParams, Location location)
        {
            locationParams.Timezone = location.Timezone;
            locationParams.IsDefault = location.IsDefault;
            locationParams.LocationName = location.LocationName;

            locationParams.IsWorkingMonday = location.IsWorkingMonday;
            locationParams.IsWorkingTuesday = location.IsWorkingTuesday;
            locationParams.IsWorkingWednesday = location.IsWorkingWednesday;
            locationParams.IsWorkingThursday = location.IsWorkingThursday;
            locationParams.IsWorkingFriday = location.IsWorkingFriday;
            locationParams.IsWorkingSaturday = location.IsWorkingSaturday;
            locationParams.IsWorkingSunday = location.IsWorkingSunday;

            // Negated back, so a round trip from form to Location and back keeps the same setting.
            locationParams.SetWorkingHoursIndividually = !location.IsBusinessTimeCommon;

            locationParams.CommonStartTime = location.CommonStartTime;
            locationParams.CommonEndTime = location.CommonEndTime;

            locationParams.StartTimeMonday = location.StartTimeMonday;
            locationParams.StartTimeTuesday = location.StartTimeTuesday;
            locationParams.StartTimeWednesday = location.StartTimeWednesday;
            locationParams.StartTimeThursday = location.StartTimeThursday;
            locationParams.StartTimeFriday = location.StartTimeFriday;
            locationParams.StartTimeSaturday = location.StartTimeSaturday;
            locationParams.StartTimeSunday = location.StartTimeSunday;

            locationParams.EndTimeMonday = location.EndTimeMonday;
            locationParams.EndTimeTuesday = location.EndTimeTuesday;
            locationParams.EndTimeWednesday = location.EndTimeWednesday;
            locationParams.EndTimeThursday = location.EndTimeThursday;
            locationParams.EndTimeFriday = location.EndTimeFriday;
            locationParams.EndTimeSaturday = location.EndTimeSaturday;
            locationParams.EndTimeSunday = location.EndTimeSunday;
        }

        /// <summary>
        /// Copies the seven text fields only; the address's ID and owner are not changed, so the
        /// fetched record keeps its identity when saved.
        /// </summary>
        public static void PopulateAddressFromLocationParams(Address editAddress, LocationParams locationParams)
        {
            editAddress.AddressLine1 = locationParams.AddressLine1;
            editAddress.AddressLine2 = locationParams.AddressLine2;
            editAddress.City = locationParams.City;
            editAddress.Country = locationParams.Country;
            editAddress.PostalCode = locationParams.PostalCode;
            editAddress.State = locationParams.State;
            editAddress.TypeOfAddress = locationParams.TypeOfAddress;
        }

        /// <summary>
        /// Also copies AddressId, replacing the GUID a new LocationParams starts with, so
        /// EditLocation can fetch this address later.
        /// </summary>
        public static void PopulateLocationParamsWithAddress(LocationParams locationParams, Address address)
        {
            locationParams.AddressId = address.AddressId;
            locationParams.AddressLine1 = address.AddressLine1;
            locationParams.AddressLine2 = address.AddressLine2;
            locationParams.City = address.City;
            locationParams.State = address.State;
            locationParams.Country = address.Country;
            locationParams.PostalCode = address.PostalCode;
            locationParams.TypeOfAddress = address.TypeOfAddress;
        }
    }
}
