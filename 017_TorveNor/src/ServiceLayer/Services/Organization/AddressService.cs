/*
 * Service for address records, reached through the Instance singleton from ServicesHolder. Reads
 * for an owner look in ContactInfoService.contactCache first and fall back to an ORM query on
 * "owner_id". On top of those reads sit the permission filter for secured addresses and the choice
 * of a primary address by contact priority order. Adding an address first resolves, or optionally
 * creates, the country, state, county and city lookup records in that order, so each new record
 * can link to the ones above it. The address is then stored with its owner, and a client event is
 * raised when any lookup record was created.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System.Linq;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.Portal;
using System.Transactions;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceLayer.Utilities.AutoRegisterService("AddressService", typeof(IAddressService))]
	public class AddressService : AuthenticatedService, IAddressService
    {
        /// <summary>
        /// Each call asks ServicesHolder for the registered service, and the factory builds one
        /// only when needed; calls made through Instance may therefore reach a different object
        /// than `this`.
        /// </summary>
        public static IAddressService Instance => ServicesHolder.GetService<IAddressService>(() => new AddressService());

        private ORM<Address> orm = new ORM<Address>();

        private static Log log = new Log("Account");

        /// <summary>
        /// Throws on a null ID and writes a debug log line only when debug is enabled. It queries
        /// "address_id" and returns the first match or null.
        /// </summary>
        public Address GetByID(AbstractUserContext userContext, string addressID)
        {
            if (addressID == null)
            {
                throw new ArgumentNullException(nameof(addressID));
            }

            if (log.IsDebugEnabled)
            {
                log.Debug("Get the address by ID {0}" , addressID);
            }

            return (Address)orm.Fetch(typeof(Address), new FieldWhereCondition("address_id", QueryMatchType.Equals, addressID)).FirstOrDefault();
        }

        /// <summary>
        /// A cache hit returns the Addresses array held on the cached owner; a miss queries the ORM
        /// on "owner_id" through KeyFieldConverter. Null or empty owner IDs throw
        /// ArgumentNullException.
        /// </summary>
        public Address[] GetAllAddressesForOwner(AbstractUserContext userContext, string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new ArgumentNullException(nameof(ownerId));
            }

            if (ContactInfoService.contactCache.TryGetValue(ownerId, out ContactInfoOwner ownerInfo))
            {
                return ownerInfo.Addresses;
            }

            return orm.Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId) { FieldConverter = new KeyFieldConverter() });
        }

        public Address[] GetPermittedAddressesForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode)
        {
            var allAddressesForOwner = GetAllAddressesForOwner(userContext, ownerID);
            // Filtering runs only in two cases: edit mode with SecureContactsInEditMode set, or
            // read-only mode with SecureContactsInReadonlyMode set. In every other case the full
            // list is returned unchanged.
            if (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && (isReadonlyMode == false)
                || (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode))
            {
                List<Address> editableAddresses = new List<Address>();

                // A null list counts as empty here, so the filtered result is then an empty array.
                foreach (Address address in allAddressesForOwner ?? new Address[] { })
                {
                    // A secured address is kept only if one of the caller's group IDs is in its
                    // Members. For example, Members ["G1"] with a caller in group G2 only drops
                    // the address. Unsecured addresses are always kept.
                    if (address.IsSecured)
                    {
                        // The caller's groups are fetched again for each secured address.
                        Group[] groups = userContext.GetAccount().GetGroupsForCurrentAccount();

                        foreach (Group group in groups)
                        {
                            if (address.Members != null && address.Members.Any(g => g == group.GroupId))
                            {
                                editableAddresses.Add(address);
                                break; //no need to check groups for the same address
                            }
                        }
                    }
                    else
                    {
                        editableAddresses.Add(address);
                    }
                }
                return editableAddresses.ToArray();
            }

            return allAddressesForOwner;
        }

        public Address GetPrimaryAddressForOwner(AbstractUserContext userContext, string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new ArgumentNullException(nameof(ownerId));
            }
            Address[] addresses = GetAllAddressesForOwner(userContext, ownerId);
            Address address = null;
            if (addresses != null && addresses.Length > 0)
            {
                // Only addresses with a non-empty ContactPriorityID count. The lowest
                // ContactPriorityOrder wins, and OrderBy is stable, so ties go to the earliest in
                // the array. If no address has a priority, the result is null.
                IEnumerable<Address> contactsWithPriorities = addresses.Where(a => !string.IsNullOrEmpty(a.ContactPriorityID));
                if (contactsWithPriorities.Any())
                {
                    address = contactsWithPriorities.OrderBy(a => a.ContactPriorityOrder).First();
                }
            }
            return address;
        }

        /// <summary>
        /// Returns address that has contact priority available.
        /// If no contact priority, ordered addresses for the Owner, then return the first one.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="ownerId"></param>
        /// <returns></returns>
        public Address GetPrimaryOrFirstAddressForOwner(AbstractUserContext userContext, string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new ArgumentNullException(nameof(ownerId));
            }
            Address[] addresses = GetAllAddressesForOwner(userContext, ownerId);
            Address address = null;
            if (addresses != null && addresses.Length > 0)
            {
                IEnumerable<Address> contactsWithPriorities = addresses.Where(a => !string.IsNullOrEmpty(a.ContactPriorityID));
                if (contactsWithPriorities.Any())
                {
                    address = contactsWithPriorities.OrderBy(a => a.ContactPriorityOrder).First();
                }
            }
            // Falls back to the first address in fetch or cache order when none has a priority, so
            // the result is null only when the owner has no addresses.
            if (address == null && addresses != null && addresses.Length > 0)
            {
                address = addresses[0];
            }

            return address;
        }

        public void Save(AbstractUserContext userContext, Address address)
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }

            orm.Store(address);
        }

        /// <summary>
        /// Queries the ORM directly on the owner, skipping the contact cache, and returns the first
        /// row or null.
        /// </summary>
        public Address GetAddressForContactInfo(AbstractUserContext userContext, string ownerId)
        {
            if (ownerId == null)
            {
                throw new ArgumentNullException(nameof(ownerId));
            }

            return (Address)orm.Fetch(typeof(Address), new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId) { FieldConverter = new KeyFieldConverter() }).FirstOrDefault();
        }
        /// <summary>
        /// A null address throws LoggedException rather than ArgumentNullException.
        /// </summary>
        public void AddAddress(AbstractUserContext userContext, Address address, string ownerId)
        {
            if (address == null)
            {
                throw new LoggedException("address cannot be null");
            }
            if (string.IsNullOrEmpty(nameof(ownerId)))
            {
                throw new LoggedException("ownerId cannot be null");
            }
            // Sets the type and owner, then saves through Instance so that the registered service
            // does the storing.
            address.ContactInfoType = ContactInfoType.Address;
            address.OwnerID = ownerId;
            Instance.Save(userContext, address);
        }

        /// <summary>
        /// This method exist for performance as a workaround for the GUI without having to call countryservice, stateservice etc on the Save
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="address">Address to be added</param>
        /// <param name="ownerId">Contact Id</param>
        public void AddAddressCheckAutoAdd(AbstractUserContext userContext, Address address, string ownerId)
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }
            // AllowAutoAdd decides whether unknown names become new lookup records. With it off,
            // an unknown name leaves that ID field as it was.
            var portalSetting = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            bool allowAutoAdd = portalSetting.AllowAutoAdd;
            bool isNewDataAdded = false;
            CountryInfo countryInfo = null;
            StateInfo stateInfo = null;
            CountyInfo countyInfo = null;

            // Country is resolved first so that the new state, county and city records below can
            // reference it. When the country is empty or unresolved, those references are null.
            if (!string.IsNullOrEmpty(address.Country))
            {
                countryInfo = CountryInfoService.Instance.GetCountryByName(userContext, address.Country);
                //If found OR created, set to address CountryInfoID
                if (countryInfo != null)
                {
                    address.CountryInfoID = countryInfo.CountryID;
                }
                else
                {
                    if (allowAutoAdd)
                    {
                        // The country gets a SequentialGuid, while the other levels use
                        // Guid.NewGuid.
                        var countryInfoForSave = new CountryInfo
                        {
                            CountryID = SequentialGuid.NewGuid().ToString(),
                            EntityName = address.Country,
                            EntityFolderID = "COUNTRY INFO FOLDER"
                        };
                        CountryInfoService.Instance.Save(userContext, countryInfoForSave);
                        isNewDataAdded = true;
                        address.CountryInfoID = countryInfoForSave.CountryID;
                        countryInfo = countryInfoForSave;
                    }
                }
            }
            if (!string.IsNullOrEmpty(address.State))
            {
                stateInfo = StateInfoService.Instance.GetStateByName(userContext, address.State);
                //If found OR created, set to address StateInfoID
                if (stateInfo != null)
                {
                    address.StateInfoID = stateInfo.StateID;
                }
                else
                {
                    if (allowAutoAdd)
                    {
                        // The new state links to the country resolved above, if there is one. For
                        // example, with a known country, an unknown state and AllowAutoAdd on, a
                        // StateInfo is created under that CountryInfo and the event below is sent.
                        var stateInfoForSave = new StateInfo
                        {
                            StateID = Guid.NewGuid().ToString(),
                            EntityName = address.State,
                            CountryInfo = countryInfo,
                            EntityFolderID = "STATE INFO FOLDER"
                        };
                        StateInfoService.Instance.Save(userContext, stateInfoForSave);
                        isNewDataAdded = true;
                        address.StateInfoID = stateInfoForSave.StateID;
                        stateInfo = stateInfoForSave;
                    }
                }
            }
            if (!string.IsNullOrEmpty(address.County))
            {
                countyInfo = CountyInfoService.Instance.GetCountyByName(userContext, address.County);
                //If found OR created, set to address CountyInfoID
                if (countyInfo != null)
                {
                    address.CountyInfoID = countyInfo.CountyID;
                }
                else
                {
                    if (allowAutoAdd)
                    {
                        // The county links to both the state and the country resolved above, which
                        // is why the state is handled before it.
                        var countyInfoForSave = new CountyInfo
                        {
                            CountyID = Guid.NewGuid().ToString(),
                            EntityName = address.County,
                            StateInfo = stateInfo,
                            CountryInfo = countryInfo,
                            EntityFolderID = "COUNTY INFO FOLDER"
                        };
                        CountyInfoService.Instance.Save(userContext, countyInfoForSave);
                        isNewDataAdded = true;
                        address.CountyInfoID = countyInfoForSave.CountyID;
                        countyInfo = countyInfoForSave;
                    }
                }
            }
            if (!string.IsNullOrEmpty(address.City))
            {
                // GetCityByName returns null both when no city matches and when several share the
                // name, so either case can create a new city when AllowAutoAdd is on.
                CityInfo cityInfo = CityInfoService.Instance.GetCityByName(userContext, address.City);
                //If found OR created, set to address CityInfoID
                if (cityInfo != null)
                {
                    address.CityInfoID = cityInfo.CityID;
                }
                else
                {
                    if (allowAutoAdd)
                    {
                        var cityInfoForSave = new CityInfo
                        {
                            CityID = Guid.NewGuid().ToString(),
                            EntityName = address.City,
                            CountyInfo = countyInfo,
                            StateInfo = stateInfo,
                            CountryInfo = countryInfo,
                            EntityFolderID = "CITY INFO FOLDER"
                        };
                        CityInfoService.Instance.Save(userContext, cityInfoForSave);
                        isNewDataAdded = true;
                        address.CityInfoID = cityInfoForSave.CityID;
                    }
                }
            }
            // The address is saved before the event, so listeners only hear about new lookup data
            // once the address has been stored.
            AddAddress(userContext, address, ownerId);
            if (isNewDataAdded)
            {
                ClientEventsService.SendEvent("ContactInfoChangedEventID", new ContactDetailAutoAddedEvent());
            }
        }

        public void DeleteAddress(AbstractUserContext userContext, Address address)
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }

            orm.Delete(address);
        }

        /// <summary>
        /// Deletes one by one through a new DynamicORM rather than the typed orm, using the list
        /// from GetAllAddressesForOwner, which may come from the contact cache. An empty owner ID
        /// throws there.
        /// </summary>
        public void DeleteAllAddressForOwner(AbstractUserContext userContext, string ownerId)
        {
            var dynorm = new DynamicORM();
            var allAdd = GetAllAddressesForOwner(userContext, ownerId);

            if (allAdd != null && allAdd.Any())
            {
                foreach(var add in allAdd)
                {
                    dynorm.Delete(add);
                }
            }
        }

        /// <summary>
        /// An empty ID, or an ID with no stored record, sends the address down the add path with
        /// the given owner. An existing record is overwritten by storing the passed object, so the
        /// owner ID argument is not used on that path.
        /// </summary>
        public void UpdateAddress(AbstractUserContext userContext, Address address, string ownerId)
        {
            Address updatedAddress = null;
            if (!string.IsNullOrEmpty(address.AddressId))
            {
                updatedAddress = Instance.GetByID(userContext, address.AddressId);
            }
            //If updatedAddress != null, update. Else = Add.
            if (updatedAddress != null)
            {
                Save(userContext, address);
            }
            else
            {
                AddAddress(userContext, address, ownerId);
            }
        }

        public Address AddAddressFromEditorContext(AbstractUserContext userContext, string editorID, string ownerID)
        {
            //Create Address editor for Address page in GUI, and call this method to get its editorID
            Address address = null;
            // The editor's output is cast with `as`, so output that is not an Address becomes null
            // and AddAddress then throws LoggedException.
            address = FormEditService.Instance.GetEditedObject(userContext, editorID).OutputValue as Address;
            AddAddress(userContext, address, ownerID);
            return address;
        }

        /// <summary>
        /// Read from the in-memory EntityCache of each lookup type, not from the ORM, and each list
        /// is sorted by EntityName.
        /// </summary>
        public AddressDetailOwner GetAddressDetailLists(AbstractUserContext userContext)
        {
            var countryLists = EntityCache<CountryInfo>.GetCache().AllEntities
                                .OrderBy(i => i.EntityName).ToArray();
            var stateLists = EntityCache<StateInfo>.GetCache().AllEntities
                                .OrderBy(i => i.EntityName).ToArray();
            var cityLists = EntityCache<CityInfo>.GetCache().AllEntities
                                .OrderBy(i => i.EntityName).ToArray();
            var countyLists = EntityCache<CountyInfo>.GetCache().AllEntities
                                .OrderBy(i => i.EntityName).ToArray();

            return new AddressDetailOwner
            {
                CountryInfos = countryLists,
                StateInfos = stateLists,
                CityInfos = cityLists,
                CountyInfos = countyLists
            };
        }
    }
}
