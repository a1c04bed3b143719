/*
 * Serves contact details (addresses, phones, email addresses, instant messenger addresses and
 * other contacts) grouped under an owner ID, and links a folder to an owner through a stored
 * ContactInfoEntity. Reads go through GetContactInfoForOwnerInternal, which fills a shared
 * 30-minute cache keyed by owner ID from the five per-type services. The static AddToCache and
 * RemoveFromCache helpers patch that cached object in place. Folder-based add methods first
 * resolve or create the folder's owner, then hand the item to the matching type service. Secured
 * reads filter copies of the cached lists by the current account's groups, and ordered reads put
 * non-negative preference orders first and negative ones last.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Organization
{

    [AutoRegisterService("ContactInfoService", typeof(IContactInfoService))]
    [RegisterUser]
    public class ContactInfoService : AuthenticatedService, IContactInfoService, IInitializable
    {
        private static Log log = new Log("Account");

        /// <summary>
        /// Name of the database view read by GetContactSummariesByPreferenceOrder; that query needs
        /// owner_id, preferenceorder, contact_info_type and summary columns from it.
        /// </summary>
        private const string Contact_Info_View = "vwContactInfoSummary";
        /// <summary>
        /// Holds assembled ContactInfoOwner objects keyed by owner ID, built with two 30-minute
        /// spans. The code treats a null from the indexer as a miss. Every reader gets the same
        /// cached instance, so edits made by AddToCache or RemoveFromCache are seen by later reads
        /// while the entry lives.
        /// </summary>
        internal static TimeBoundCache<string, ContactInfoOwner> contactCache =
            new TimeBoundCache<string, ContactInfoOwner>(System.TimeSpan.FromMinutes(30), System.TimeSpan.FromMinutes(30), "ContactInfoOwnerCache");

        /// <summary>
        /// Resolved through ServicesHolder; the lambda is the factory it is given for building the
        /// service.
        /// </summary>
        public static IContactInfoService Instance => ServicesHolder.GetService<IContactInfoService>(() => new ContactInfoService());

        #region IContactInfoService Members

        /// <summary>
        /// Flattens the owner's five lists into one array in a fixed order: addresses, phones,
        /// emails, instant messenger addresses, then other contacts. The data comes from the cache
        /// when present, so the result reflects any in-place cache edits. The user context is not
        /// used.
        /// </summary>
        public AbstractContactEntity[] GetAllContactInfoForOwner(AbstractUserContext userContext, string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
                throw new LoggedException("ownerId is null");

            var allContacts = new List<AbstractContactEntity>();
            var entity = GetContactInfoForOwnerInternal(ownerId);
            allContacts.AddRange(entity.Addresses);
            allContacts.AddRange(entity.Phones);
            allContacts.AddRange(entity.EmailAddresses);
            allContacts.AddRange(entity.InstantMessengerAddresses);
            allContacts.AddRange(entity.OtherContacts);
            
            return allContacts.ToArray();
        }

        /// <summary>
        /// Loads a ContactInfoEntity by its own ID through the ORM; DeleteContactInfoEntity calls
        /// this and checks the result for null itself.
        /// </summary>
        public ContactInfoEntity GetContactInfoEntityById(AbstractUserContext userContext, string contactInfoEntityId)
        {
            if (string.IsNullOrEmpty(contactInfoEntityId))
            {
                throw new ArgumentNullException("contactInfoEntityId");
            }

            log.Debug("Fetching contact info entity");
            ORM<ContactInfoEntity> orm = new ORM<ContactInfoEntity>();
            return orm.Fetch(contactInfoEntityId);
        }

        /// <summary>
        /// Both folder lookups pass true, so asking for a folder's owner creates a
        /// ContactInfoEntity when none exists; call GetOrCreateContactInfoOwnerIdForFolder with
        /// false for a lookup that never writes.
        /// </summary>
        public string GetContactInfoOwnerForFolder(AbstractUserContext userContext, string folderID)
        {
            return GetContactInfoOwnerIdForFolder(userContext, folderID);
        }
        public string GetContactInfoOwnerIdForFolder(AbstractUserContext userContext, string folderID)
        {
            return GetOrCreateContactInfoOwnerIdForFolder(userContext, folderID, true);
        }

        /// <summary>
        /// Each folder-based add resolves the owner with creation enabled, so the first item added
        /// to a folder also stores that folder's ContactInfoEntity before the per-type service is
        /// called.
        /// </summary>
        public void AddAddressToContactInfoInFolder(AbstractUserContext userContext, string folderID, Address address)
        {
            string ownerID = GetOrCreateContactInfoOwnerIdForFolder(userContext, folderID, true);
            AddressService.Instance.AddAddress(userContext, address, ownerID);
        }
        public void AddPhoneToContactInfoInFolder(AbstractUserContext userContext, string folderID, Phone phone)
        {
            string ownerID = GetOrCreateContactInfoOwnerIdForFolder(userContext, folderID, true);
            PhoneService.Instance.AddPhone(userContext, phone, ownerID);
        }
        public void AddEmailToContactInfoInFolder(AbstractUserContext userContext, string folderID, EmailAddress email)
        {
            string ownerID = GetOrCreateContactInfoOwnerIdForFolder(userContext, folderID, true);
            EmailAddressService.Instance.AddEmailAddress(userContext, email, ownerID);
        }

        /// <summary>
        /// Finds the ContactInfoEntity whose entity_folder_id equals the folder ID; if several
        /// match, FirstOrDefault takes the first returned. The result is null only when nothing
        /// matches and createIfDoesNotExist is false.
        /// </summary>
        public string GetOrCreateContactInfoOwnerIdForFolder(AbstractUserContext userContext, string folderID, bool createIfDoesNotExist)
        {
            if (string.IsNullOrEmpty(folderID))
            {
                throw new ArgumentNullException("folderID");
            }

            log.Debug($"Fetching contact info entity for folder {folderID}");
            ORM<ContactInfoEntity> orm = new ORM<ContactInfoEntity>();
            ContactInfoEntity contactInfoEntity =
            orm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderID) { FieldConverter = new KeyFieldConverter() } })
            .FirstOrDefault();
            // A new entity reuses the folder ID as its OwnerId, so for entities created here owner
            // ID and folder ID are the same string; folder "F1" yields owner "F1".
            if (contactInfoEntity == null && createIfDoesNotExist)
            {
                contactInfoEntity = new ContactInfoEntity();
                contactInfoEntity.EntityName = "Contact Info Entity";
                contactInfoEntity.EntityFolderID = folderID;
                contactInfoEntity.OwnerId = folderID;
                orm.Store(contactInfoEntity);
            }
            // Null-conditional because the entity is still null when the lookup missed and
            // creation was not requested.
            return contactInfoEntity?.OwnerId;
        }

        public void AddContactInfoEntity(AbstractUserContext userContext, ContactInfoEntity contactInfoEntity)
        {
            if (contactInfoEntity == null)
            {
                throw new ArgumentNullException("contactInfoEntity");
            }

            // Persists the entity through the ORM as supplied; its folder and owner fields are not
            // set or checked here.
            log.Debug("Adding contact info entity");
            ORM<ContactInfoEntity> orm = new ORM<ContactInfoEntity>();
            orm.Store(contactInfoEntity);
            log.Debug("Added the contact info entity");
        }

        /// <summary>
        /// Removes every contact item of the entity's owner, then the entity itself. Items are
        /// listed through GetAllContactInfoForOwner, which may serve them from the cache, and each
        /// is deleted with a new DynamicORM. The entity row goes last, so an exception while
        /// deleting items leaves it stored. Throws when the ID is empty or no entity is found.
        /// </summary>
        public void DeleteContactInfoEntity(AbstractUserContext userContext, string contactInfoEntityId)
        {
            if (string.IsNullOrEmpty(contactInfoEntityId))
            {
                throw new ArgumentNullException("contactInfoEntityId");
            }

            ContactInfoEntity contactInfoEntity = GetContactInfoEntityById(userContext, contactInfoEntityId);
            if (contactInfoEntity == null)
            {
                throw new LoggedException($"Could not find the contact info entity with id = {contactInfoEntityId}");
            }
            AbstractContactEntity[] allContactInfo = GetAllContactInfoForOwner(userContext, contactInfoEntity.OwnerId);

            log.Debug("Deleting contact info");
            Array.ForEach(allContactInfo, ci => { new DynamicORM().Delete(ci); });
            log.Debug("Deleting contact info entity");
            ORM<ContactInfoEntity> orm = new ORM<ContactInfoEntity>();
            orm.Delete(contactInfoEntityId);
            log.Debug("Deleted contact info entity");
        }

        /// <summary>
        /// Removes an item from the cached owner by its type-specific ID and returns at once when
        /// the owner is not cached, so it never triggers a load. The type test picks one of five
        /// lists, which is copied, filtered and written back as a new array on the shared cached
        /// object. RemoveAll drops every entry with the matching ID, and an item of none of the
        /// five types changes nothing.
        /// </summary>
        public static void RemoveFromCache(string ownerId, AbstractContactEntity item)
        {
            if (contactCache[ownerId] == null) return;

            // The cache was just found to hold this owner, so this returns the cached instance
            // rather than assembling a new one.
            var cachedEntity = GetContactInfoForOwnerInternal(ownerId);

            if (item is Address)
            {
                var list = cachedEntity.Addresses.ToList();
                list.RemoveAll(a => a.AddressId == (item as Address).AddressId);
                cachedEntity.Addresses = list.ToArray();
            }
            else if (item is Phone)
            {
                var list = cachedEntity.Phones.ToList();
                list.RemoveAll(a => a.PhoneId == (item as Phone).PhoneId);
                cachedEntity.Phones = list.ToArray();
            }
            else if (item is InstantMessengerAddress)
            {
                var list = cachedEntity.InstantMessengerAddresses.ToList();
                list.RemoveAll(a => a.InstantMessengerId == (item as InstantMessengerAddress).InstantMessengerId);
                cachedEntity.InstantMessengerAddresses = list.ToArray();
            }
            else if (item is EmailAddress)
            {
                var list = cachedEntity.EmailAddresses.ToList();
                list.RemoveAll(a => a.EmailId == (item as EmailAddress).EmailId);
                cachedEntity.EmailAddresses = list.ToArray();
            }
            else if (item is OtherContact)
            {
                var list = cachedEntity.OtherContacts.ToList();
                list.RemoveAll(a => a.OtherContactId == (item as OtherContact).OtherContactId);
                cachedEntity.OtherContacts = list.ToArray();
            }
            
        }

        /// <summary>
        /// Inserts or replaces an item in the cached owner. It does nothing when the owner is not
        /// cached, and it removes any entry with the same ID first, so adding one item twice leaves
        /// a single copy, now at the end of its list. Phones [P1, P2] plus an updated P1 become
        /// [P2, P1].
        /// </summary>
        public static void AddToCache(string ownerId, AbstractContactEntity item)
        {
            if (contactCache[ownerId] == null) return;

            RemoveFromCache(ownerId, item);

            var cachedEntity = GetContactInfoForOwnerInternal(ownerId);

            // The type tests run in the same order as in RemoveFromCache; an item matching none of
            // the five types is not added.
            if (item is Address)
            {
                var list = cachedEntity.Addresses.ToList();
                list.Add(item as Address);
                cachedEntity.Addresses = list.ToArray();
            }
            else if (item is Phone)
            {
                var list = cachedEntity.Phones.ToList();
                list.Add(item as Phone);
                cachedEntity.Phones = list.ToArray();
            }
            else if (item is InstantMessengerAddress)
            {
                var list = cachedEntity.InstantMessengerAddresses.ToList();
                list.Add(item as InstantMessengerAddress);
                cachedEntity.InstantMessengerAddresses = list.ToArray();
            }
            else if (item is EmailAddress)
            {
                var list = cachedEntity.EmailAddresses.ToList();
                list.Add(item as EmailAddress);
                cachedEntity.EmailAddresses = list.ToArray();
            }
            else if (item is OtherContact)
            {
                var list = cachedEntity.OtherContacts.ToList();
                list.Add(item as OtherContact);
                cachedEntity.OtherContacts = list.ToArray();
            }
        }

        /// <summary>
        /// Public wrapper over the static cached read; the user context passed in is not used.
        /// </summary>
        public ContactInfoOwner GetContactInfoForOwner(AbstractUserContext userContext, string ownerID)
        {
            return GetContactInfoForOwnerInternal(ownerID);
        }

        /// <summary>
        /// Returns the cached owner when there is one. Otherwise it asks each of the five type
        /// services for the owner's items, passing the current context from UserContextHolder, and
        /// caches the assembled object. Callers get the shared instance, so replacing its arrays
        /// changes what later reads see.
        /// </summary>
        public static ContactInfoOwner GetContactInfoForOwnerInternal(string ownerID)
        {
            if(contactCache[ownerID] != null)
            {
                return contactCache[ownerID];
            }

            ContactInfoOwner result = new ContactInfoOwner(ownerID);
            result.Addresses = AddressService.Instance.GetAllAddressesForOwner(UserContextHolder.GetCurrent(), ownerID);
            result.Phones = PhoneService.Instance.GetAllPhoneForOwner(UserContextHolder.GetCurrent(), ownerID);
            result.InstantMessengerAddresses = InstantMessengerService.Instance.GetAllInstantMessengerForOwner(UserContextHolder.GetCurrent(), ownerID);
            result.OtherContacts = OtherContactService.Instance.GetAllOtherContactsForOwner(UserContextHolder.GetCurrent(), ownerID);
            result.EmailAddresses = EmailAddressService.Instance.GetAllEmailForOwner(UserContextHolder.GetCurrent(), ownerID);


            contactCache[ownerID] = result;

            return result;
        }

        /// <summary>
        /// Builds a new ContactInfoOwner holding filtered copies of the cached lists and leaves the
        /// cached object unchanged. For each list that is not null, filtering applies only when the
        /// portal setting for the current mode is on: SecureContactsInEditMode when isReadonlyMode
        /// is false, SecureContactsInReadonlyMode when it is true. Otherwise the whole list is
        /// copied. A null list is not assigned on the result.
        /// </summary>
        public ContactInfoOwner GetSecuredContactInfoForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode)
        {
            ContactInfoOwner contactInfoOwnerRaw = GetContactInfoForOwner(userContext, ownerID);
            ContactInfoOwner contactInfoOwner = new ContactInfoOwner(ownerID);

            //secure addresses
            if (contactInfoOwnerRaw.Addresses != null)
            {
                List<Address> addressesSecured = new List<Address>();
                if ((ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && !isReadonlyMode) ||
                    (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode))
                {

                    // Unsecured items always pass. A secured item passes only if its Members
                    // contain the GroupId of at least one of the current account's groups, and the
                    // break adds it just once. A secured item with null Members is dropped.
                    // Members [G2] with account groups [G1, G2] keeps the address; groups [G1]
                    // drop it.
                    foreach (Address address in contactInfoOwnerRaw.Addresses)
                    {
                        if (address.IsSecured)
                        {
                            // The account's groups are fetched again for each secured item.
                            var userGroups = userContext.GetAccount().GetGroupsForCurrentAccount();
                            foreach (Group userGroup in userGroups)
                            {
                                if (address.Members != null && address.Members.Any(g => g == userGroup.GroupId))
                                {
                                    addressesSecured.Add(address);
                                    break;
                                }
                            }
                        }
                        else
                            addressesSecured.Add(address);
                    }
                }
                else
                {
                    addressesSecured.AddRange(contactInfoOwnerRaw.Addresses);
                }

                contactInfoOwner.Addresses = addressesSecured.ToArray();
            }

            //secure phones
            if (contactInfoOwnerRaw.Phones != null)
            {
                // Phones go through the same group-based filter as addresses.
                List<Phone> phonesSecured = new List<Phone>();
                if ((ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && !isReadonlyMode) ||
                    (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode))
                {

                    foreach (Phone phone in contactInfoOwnerRaw.Phones ?? new Phone[0])
                    {
                        if (phone.IsSecured)
                        {
                            var userGroups = userContext.GetAccount().GetGroupsForCurrentAccount();
                            foreach (Group userGroup in userGroups)
                            {
                                if (phone.Members != null && phone.Members.Any(g => g == userGroup.GroupId))
                                {
                                    phonesSecured.Add(phone);
                                    break;
                                }
                            }
                        }
                        else
                            phonesSecured.Add(phone);
                    }
                }
                else
                {
                    phonesSecured.AddRange(contactInfoOwnerRaw.Phones);
                }

                contactInfoOwner.Phones = phonesSecured.ToArray();
            }

            //secure emails
            if (contactInfoOwnerRaw.EmailAddresses != null)
            {
                // Email addresses use the same filter and mode settings.
                List<EmailAddress> emailsSecured = new List<EmailAddress>();
                if ((ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && !isReadonlyMode) ||
                    (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode))
                {

                    foreach (EmailAddress email in contactInfoOwnerRaw.EmailAddresses)
                    {
                        if (email.IsSecured)
                        {
                            var userGroups = userContext.GetAccount().GetGroupsForCurrentAccount();
                            foreach (Group userGroup in userGroups)
                            {
                                if (email.Members != null && email.Members.Any(g => g == userGroup.GroupId))
                                {
                                    emailsSecured.Add(email);
                                    break;
                                }
                            }
                        }
                        else
                            emailsSecured.Add(email);
                    }
                }
                else
                {
                    emailsSecured.AddRange(contactInfoOwnerRaw.EmailAddresses);
                }

                contactInfoOwner.EmailAddresses = emailsSecured.ToArray();
            }

            //secure instant messengers
            if (contactInfoOwnerRaw.InstantMessengerAddresses != null)
            {
                // Instant messenger addresses use the same filter and mode settings.
                List<InstantMessengerAddress> instantMessengersSecured = new List<InstantMessengerAddress>();
                if ((ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && !isReadonlyMode) ||
                    (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode))
                {

                    foreach (InstantMessengerAddress instantMessenger in contactInfoOwnerRaw.InstantMessengerAddresses)
                    {
                        if (instantMessenger.IsSecured)
                        {
                            var userGroups = userContext.GetAccount().GetGroupsForCurrentAccount();
                            foreach (Group userGroup in userGroups)
                            {
                                if (instantMessenger.Members != null && instantMessenger.Members.Any(g => g == userGroup.GroupId))
                                {
                                    instantMessengersSecured.Add(instantMessenger);
                                    break;
                                }
                            }
                        }
                        else
                            instantMessengersSecured.Add(instantMessenger);
                    }
                }
                else
                {
                    instantMessengersSecured.AddRange(contactInfoOwnerRaw.InstantMessengerAddresses);
                }

                contactInfoOwner.InstantMessengerAddresses = instantMessengersSecured.ToArray();
            }

            //secure other
            if (contactInfoOwnerRaw.OtherContacts != null)
            {
                // Other contacts use the same filter; the list keeps the name
                // instantMessengersSecured but holds OtherContact items.
                List<OtherContact> instantMessengersSecured = new List<OtherContact>();
                if ((ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && !isReadonlyMode) ||
                    (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode))
                {

                    foreach (OtherContact instantMessenger in contactInfoOwnerRaw.OtherContacts ?? new OtherContact[0])
                    {
                        if (instantMessenger.IsSecured)
                        {
                            var userGroups = userContext.GetAccount().GetGroupsForCurrentAccount();
                            foreach (Group userGroup in userGroups)
                            {
                                if (instantMessenger.Members != null && instantMessenger.Members.Any(g => g == userGroup.GroupId))
                                {
                                    instantMessengersSecured.Add(instantMessenger);
                                    break;
                                }
                            }
                        }
                        else
                            instantMessengersSecured.Add(instantMessenger);
                    }
                }
                else
                {
                    instantMessengersSecured.AddRange(contactInfoOwnerRaw.OtherContacts);
                }
                contactInfoOwner.OtherContacts = instantMessengersSecured.ToArray();
            }
            return contactInfoOwner;
        }


        /// <summary>
        /// Returns the owner's items with configured ones (ContactPreferenceOrder of 0 or more)
        /// first in ascending order, then the negative ones in their flattened order. Items are
        /// read with a SystemUserContext, not the caller's context. Addresses are dropped unless
        /// IncludeAddressesInContactView is set. Orders [2, -1, 0] come back as [0, 2, -1].
        /// </summary>
        public AbstractContactEntity[] GetContactInfoByPreferenceOrder(AbstractUserContext userContext, string ownerID)
        {
            if (string.IsNullOrEmpty(ownerID))
                throw new ArgumentNullException("ownerID");

            var allContactsUnfiltered = GetAllContactInfoForOwner(new SystemUserContext(), ownerID);

            AbstractContactEntity[] allContacts = null;
            if (!ModuleSettingsAccessor<PortalSettings>.GetSettings().IncludeAddressesInContactView)
                allContacts = allContactsUnfiltered.Where(ci => !(ci is Address)).ToArray();
            else
                allContacts = allContactsUnfiltered;

            if (allContacts != null && allContacts.Length > 0)
            {
                // GroupBy yields at most two groups keyed true and false; a missing group leaves
                // its list empty, so the Concat still works.
                var groupedByPreferenceConfigured = allContacts.GroupBy(c => c.ContactPreferenceOrder >= 0);
                var configured = new List<AbstractContactEntity>();
                var notConfigured = new List<AbstractContactEntity>();

                foreach (var preferenceGroup in groupedByPreferenceConfigured)
                {
                    if (preferenceGroup.Key)
                        configured = preferenceGroup.OrderBy(c => c.ContactPreferenceOrder).ToList();
                    else
                        notConfigured = preferenceGroup.ToList();
                }

                return configured.Concat(notConfigured).ToArray();
            }

            // Reached when the owner has no items or every item was an address that got filtered
            // out.
            return new AbstractContactEntity[0];
        }

        /// <summary>
        /// Reads preformatted summary strings for the owner from the view, sorted by
        /// preferenceorder and then contact_info_type. Negative orders are then moved after the
        /// non-negative ones, and query order is kept within each part, so rows with orders -1, 0,
        /// 3 return as 0, 3, -1. This reads the database directly and never uses the cache.
        /// </summary>
        public string[] GetContactSummariesByPreferenceOrder(AbstractUserContext userContext, string ownerID)
        {
            if (string.IsNullOrEmpty(ownerID))
                throw new ArgumentNullException("ownerID");

            DynamicORM dORM = new DynamicORM();
            SimpleSelectStatement query = new SimpleSelectStatement(Contact_Info_View);
            query.WhereSets.Add(new AndWhereSet(new WhereCondition[]{
                                                    new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerID) { FieldConverter = new KeyFieldConverter() }
                                                }));
            query.OrderBy.Add(new ORMOrderBy("preferenceorder", ORMResultOrder.Ascending));
            query.OrderBy.Add(new ORMOrderBy("contact_info_type", ORMResultOrder.Ascending));
            // Both queries below enumerate the first table of this one result set.
            var dataSet = dORM.RunQuery(query);
            var configuredContactInfoForOwner = from row in dataSet.Tables[0].Rows.Cast<System.Data.DataRow>()
                                                where Convert.ToInt32(row["preferenceorder"]) >= 0
                                                select row["summary"] as string;

            var notConfiguredContactInfoForOwner = from row in dataSet.Tables[0].Rows.Cast<System.Data.DataRow>()
                                                   where Convert.ToInt32(row["preferenceorder"]) < 0
                                                   select row["summary"] as string;

            return configuredContactInfoForOwner.Concat(notConfiguredContactInfoForOwner).ToArray();
        }


        /// <summary>
        /// Tries the ID against each contact type in turn (address, phone, email, instant
        /// messenger, other) and returns the first fetch that yields a contact entity, or null when
        /// none does. An ID found under an earlier type hides any later one, and a miss costs five
        /// fetches.
        /// </summary>
        public AbstractContactEntity GetContactEntityByContactInfoID(AbstractUserContext userContext, string entityId)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                throw new ArgumentNullException("entityId");
            }

            DynamicORM dORM = new DynamicORM();
            AbstractContactEntity returnContactEntity = null;

            //Addresses
            returnContactEntity = dORM.Fetch(typeof(Address), entityId) as AbstractContactEntity;
            if (returnContactEntity != null)
            {
                return returnContactEntity;
            }

            //Phones
            returnContactEntity = dORM.Fetch(typeof(Phone), entityId) as AbstractContactEntity;
            if (returnContactEntity != null)
            {
                return returnContactEntity;
            }

            //Email
            returnContactEntity = dORM.Fetch(typeof(EmailAddress), entityId) as AbstractContactEntity;
            if (returnContactEntity != null)
            {
                return returnContactEntity;
            }

            //Instant messenger
            returnContactEntity = dORM.Fetch(typeof(InstantMessengerAddress), entityId) as AbstractContactEntity;
            if (returnContactEntity != null)
            {
                return returnContactEntity;
            }

            //Other
            returnContactEntity = dORM.Fetch(typeof(OtherContact), entityId) as AbstractContactEntity;
            if (returnContactEntity != null)
            {
                return returnContactEntity;
            }

            return null;
        }

        /// <summary>
        /// Returns the ContactInfoSettings module settings; the user context is not used.
        /// </summary>
        public ContactInfoSettings GetContactInfoSettings(AbstractUserContext userContext)
        {
            return ModuleSettingsAccessor<ContactInfoSettings>.GetSettings();
        }

        #endregion

        /// <summary>
        /// Registers a ContactInfoOwnerFetcher with PlatformEntityFetcher for the ContactInfoOwner
        /// type.
        /// </summary>
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ContactInfoOwner), new ContactInfoOwnerFetcher());
        }
    }
}
