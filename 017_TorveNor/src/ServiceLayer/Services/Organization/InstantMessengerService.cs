/*
 * Handles InstantMessengerAddress records in the same way as the email service, and is resolved as
 * a singleton through ServicesHolder. It offers lookups by ID and owner, cache-first owner
 * listing, group-based visibility filtering, and add, save, delete and upsert. Every owner-based
 * read except GetInstantMessengerAddressForContactInfo goes through
 * GetAllInstantMessengerForOwner, so the cache decides what those reads see. Writes set the owner
 * before storing, and the update path chooses between save and add by whether the ID already
 * resolves.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [AutoRegisterService("InstantMessengerService", typeof(IInstantMessengerService))]
    public class InstantMessengerService : AuthenticatedService, IInstantMessengerService
    {
        #region Public Properties

        public static IInstantMessengerService Instance => ServicesHolder.GetService(() => new InstantMessengerService());

        #endregion

        #region IInitializableService implementation

        public void Initialize()
        {

        }
        #endregion
        #region IInstantMessengerService implementation
        /// <summary>
        /// A null ID throws ArgumentNullException. When no instant_messenger_id row matches, the
        /// result is null.
        /// </summary>
        public InstantMessengerAddress GetByID(AbstractUserContext userContext, string messengerID)
        {
            if (messengerID == null)
            {
                throw new ArgumentNullException("messengerID");
            }

            log.Debug("Get the phone number by ID {0}", messengerID);

            ORM<InstantMessengerAddress> orm = new ORM<InstantMessengerAddress>();

            return orm.Fetch(
                typeof(InstantMessengerAddress),
                new FieldWhereCondition("instant_messenger_id", QueryMatchType.Equals, messengerID)
            ).FirstOrDefault() as InstantMessengerAddress;
        }

        public InstantMessengerAddress[] GetAllInstantMessengerForOwner(AbstractUserContext userContext, string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new ArgumentNullException("ownerId");
            }

            ContactInfoOwner contactInfoOwner = null;
            // Owners held in ContactInfoService.contactCache are answered from it. Others are
            // fetched by owner_id with KeyFieldConverter, and the fetched rows are not put into
            // the cache.
            if (ContactInfoService.contactCache.TryGetValue(ownerId, out contactInfoOwner))
            {
                InstantMessengerAddress[] allEmailAddresses = contactInfoOwner.InstantMessengerAddresses;
                return allEmailAddresses;
            }

            ORM<InstantMessengerAddress> orm = new ORM<InstantMessengerAddress>();
            return orm.Fetch(
                new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId)
                {
                    FieldConverter = new KeyFieldConverter()
                });
        }

        /// <summary>
        /// Filters only when the portal setting for the current mode is on, edit or read-only.
        /// Otherwise it returns the owner's full array unchanged, which may be null.
        /// </summary>
        public InstantMessengerAddress[] GetPermittedInstantMessengerAddressesForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode)
        {
            // If it's not the current user asking for contacts, and the settings are enforced, then narrow
            // the list of contacts to return to only those permitted for this currently logged-in user

            // Get all contacts for this owner (use the cache, too)
            InstantMessengerAddress[] allContactsForOwner = GetAllInstantMessengerForOwner(userContext, ownerID);

            // Check which mode we're currently in (edit mode vs readonly/visiting mode)
            if ((ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && !isReadonlyMode) ||
                (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode))
            {
                // Then only return the contacts this user should see, based on security across the list 
                // of the currently logged in visiter's groups

                // Start with an empty list
                List<InstantMessengerAddress> contactsPermittedForThisUser = new List<InstantMessengerAddress>();

                // A null owner list becomes empty here, so the filtered branch always returns an
                // array.
                foreach (InstantMessengerAddress address in allContactsForOwner ?? new InstantMessengerAddress[] { })
                {
                    if (address.IsSecured)
                    {
                        // This is a private contact, so only members of its groups can see it
                        foreach (Group userGroup in userContext.GetAccount().GetGroupsForCurrentAccount())
                        {
                            // The address is visible when any of the viewer's groups appears in
                            // Members. Null Members hides a secured address from everyone in this
                            // branch.
                            if (address.Members != null &&
                                address.Members.Any(g => g == userGroup.GroupId))
                            {
                                // Then this user can see it, so add it
                                contactsPermittedForThisUser.Add(address);
                                // Leaving the group loop on the first match keeps a single copy
                                // even when several groups match.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // If this is not a private contact, then ALL users can see it, so just add it
                        contactsPermittedForThisUser.Add(address);
                    }

                }

                // Return the narrower, private contact list for typical users
                return contactsPermittedForThisUser.ToArray();
            }
            else
            {
                // Just return all contacts for this owner (the logged-in user is either in
                // admin mode or editing data for someone else)
                return allContactsForOwner;
            }
        }

        /// <summary>
        /// Reads the database directly, bypassing the cache, and returns the first row found for
        /// the owner, or null.
        /// </summary>
        public InstantMessengerAddress GetInstantMessengerAddressForContactInfo(AbstractUserContext userContext, string ownerId)
        {
            if (ownerId == null)
            {
                throw new ArgumentNullException("ownerId");
            }

            ORM<InstantMessengerAddress> orm = new ORM<InstantMessengerAddress>();

            return orm.Fetch(
                typeof(InstantMessengerAddress),
                new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId)
                {
                    FieldConverter = new KeyFieldConverter()
                }
            ).FirstOrDefault() as InstantMessengerAddress;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException. Otherwise the object is stored through the
        /// ORM's Store as it stands.
        /// </summary>
        public void Save(AbstractUserContext userContext, InstantMessengerAddress instantMessengerAddress)
        {
            if (instantMessengerAddress == null)
            {
                throw new ArgumentNullException("instantMessengerAddress object is null");
            }

            ORM<InstantMessengerAddress> orm = new ORM<InstantMessengerAddress>();
            orm.Store(instantMessengerAddress);
        }

        /// <summary>
        /// Both checks throw LoggedException. The owner is then overwritten with ownerId, and
        /// saving goes through Instance rather than this object.
        /// </summary>
        public void AddInstantMessengerAddress(AbstractUserContext userContext, InstantMessengerAddress instantMessengerAddress, string ownerId)
        {
            if (instantMessengerAddress == null)
            {
                throw new LoggedException("instantMessengerAddress cannot be null");
            }
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new LoggedException("ownerId cannot be null");
            }
            instantMessengerAddress.ContactInfoType = ContactInfoType.InstantMessengerAddress;
            instantMessengerAddress.OwnerID = ownerId;
            InstantMessengerService.Instance.Save(userContext, instantMessengerAddress);
        }

        public void DeleteInstantMessengerAddress(AbstractUserContext userContext, InstantMessengerAddress instantMessenger)
        {
            if (instantMessenger == null)
            {
                throw new ArgumentNullException("instantMessenger");
            }

            ORM<InstantMessengerAddress> orm = new ORM<InstantMessengerAddress>();
            orm.Delete(instantMessenger);
        }

        /// <summary>
        /// A null or empty ownerId throws from the owner lookup. Rows come from the cache when
        /// present and are removed one at a time through DynamicORM.
        /// </summary>
        public void DeleteAllInstantMessengerForOwner(AbstractUserContext userContext, string ownerId)
        {
            DynamicORM dynamicOrm = new DynamicORM();
            InstantMessengerAddress[] instantMessenger = GetAllInstantMessengerForOwner(userContext, ownerId);
            if (instantMessenger != null && instantMessenger.Count() > 0)
            {
                foreach (InstantMessengerAddress ic in instantMessenger)
                {
                    dynamicOrm.Delete(ic);
                }
            }
        }

        /// <summary>
        /// If InstantMessengerId resolves to a row, the incoming object is saved over it and
        /// ownerId is ignored. Otherwise it is added under ownerId, which must then be non-empty. A
        /// null argument throws NullReferenceException at the ID check.
        /// </summary>
        public void UpdateInstantMessengerAddress(AbstractUserContext userContext, InstantMessengerAddress instantMessenger, string ownerId)
        {
            InstantMessengerAddress existingInstantMessenger = null; ;
            if (!string.IsNullOrEmpty(instantMessenger.InstantMessengerId))
            {
                existingInstantMessenger = InstantMessengerService.Instance.GetByID(userContext, instantMessenger.InstantMessengerId);
            }

            if (existingInstantMessenger != null)
            {
                this.Save(userContext, instantMessenger);
            }
            else
            {
                AddInstantMessengerAddress(userContext, instantMessenger, ownerId);
            }
        }

        public InstantMessengerAddress AddInstantMessengerFromEditorContext(AbstractUserContext userContext, String editorID, String ownerID)
        {
            InstantMessengerAddress address = null;
            // The as cast returns null when the editor holds another type, and
            // AddInstantMessengerAddress then throws LoggedException.
            address = FormEditService.Instance.GetEditedObject(userContext, editorID).OutputValue as InstantMessengerAddress;
            AddInstantMessengerAddress(userContext, address, ownerID);
            return address;
        }

        #endregion
        static Log log = new Log("Account");
    }
}
