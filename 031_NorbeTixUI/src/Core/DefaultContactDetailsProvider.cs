/*
 * Serves country, state, county and city name lists from one address-detail snapshot. The snapshot
 * is fetched lazily from the address service and kept in a field until RefreshAddressListsCache
 * clears it. The filtered lookups compare parent names exactly and skip entries that have no
 * parent. AddAddress moves its service call off the UI thread by starting itself again on another
 * thread.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.SL;

namespace NorbeTix.UI.Core
{
    public class DefaultContactDetailsProvider : IContactDetailsProvider
    {
        /// <summary>
        /// The first call, or the first call after a refresh, fetches and stores the lists; later
        /// calls reuse that same object, so server changes appear only after
        /// RefreshAddressListsCache.
        /// </summary>
        private AddressDetailOwner GetContactDetailProviderLists()
        {
            return addressDetailListsCache ?? (addressDetailListsCache = SilverServices.AddressService.GetAddressDetailLists(SilverServices.Context));
        }
        public string[] GetCountries()
        {
            return GetContactDetailProviderLists().CountryInfos.Select(c => c.EntityName).ToArray();
        }
        public string[] GetStates()
        {
            return GetContactDetailProviderLists().StateInfos.Select(s => s.EntityName).ToArray();
        }
        public string[] GetStatesByCountry(string country)
        {
            // The == comparison is ordinal and case-sensitive; states without a country are left
            // out, and an unknown or null country yields an empty array.
            return GetContactDetailProviderLists().StateInfos.Where(s => s.CountryInfo != null && s.CountryInfo.EntityName == country).Select(s => s.EntityName).ToArray();
        }
        public string[] GetCities()
        {
            return GetContactDetailProviderLists().CityInfos.Select(s => s.EntityName).ToArray();
        }
        public string[] GetCountiesByState(string state)
        {
            return GetContactDetailProviderLists().CountyInfos.Where(s => s.StateInfo != null && s.StateInfo.EntityName == state).Select(s => s.EntityName).ToArray();
        }
        public string[] GetCounties()
        {
            return GetContactDetailProviderLists().CountyInfos.Select(s => s.EntityName).ToArray();
        }
        public string[] GetCitiesByCounty(string county)
        {
            return GetContactDetailProviderLists().CityInfos.Where(s => s.CountyInfo != null && s.CountyInfo.EntityName == county).Select(s => s.EntityName).ToArray();
        }

        public void RefreshAddressListsCache()
        {
            this.addressDetailListsCache = null;
        }

        public void AddAddress(Address address, string ownerID)
        {
            // On the UI thread the same method is restarted on another thread with the same
            // arguments, where the else branch makes the service call; the caller returns without
            // waiting for it to finish.
            if (SilverDispatcher.IsOnUIThread)
                SilverDispatcher.StartThread(this.AddAddress, address, ownerID);
            else
                SilverServices.AddressService.AddAddressCheckAutoAdd(SilverServices.Context, address, ownerID);
        }

        AddressDetailOwner addressDetailListsCache = null;
    }
}
