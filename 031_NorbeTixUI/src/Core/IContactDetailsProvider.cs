/*
 * Address lists by level, from countries to cities, each also filterable by its parent level; the
 * cached lists can be refreshed and an address added under an owner id.
 */
using TorveNor.ServiceLayer.Services.Organization;

namespace NorbeTix.UI.Core
{
    public interface IContactDetailsProvider
    {
        string[] GetCountries();
        string[] GetStates();
        string[] GetCounties();
        string[] GetCities();

        string[] GetStatesByCountry(string country);
        string[] GetCountiesByState(string state);
        string[] GetCitiesByCounty(string county);

        void RefreshAddressListsCache();

        void AddAddress(Address address, string ownerID);
    }
}
