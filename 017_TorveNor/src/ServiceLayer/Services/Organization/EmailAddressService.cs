/*
 * Reads and writes EmailAddress rows through the ORM and is resolved as a singleton through
 * ServicesHolder. Owner lookups first try ContactInfoService.contactCache and fall back to an
 * owner_id query. Permission filtering, primary-address selection and bulk deletion all build on
 * that owner lookup. Writes set the owner before storing, and UpdateEmailAddress chooses between
 * save and add by whether the ID already resolves to a row.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using System.Linq;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Portal;

#pragma warning disable CS0618

namespace TorveNor.ServiceLayer.Services.Organization
{
    [AutoRegisterService("EmailAddressService", typeof(IEmailAddressService))]
    public class EmailAddressService : AuthenticatedService, IEmailAddressService, IInitializableService, IInitializable
    {
        public static IEmailAddressService Instance => ServicesHolder.GetService(() => new EmailAddressService());

        #region IEntityService implementation

        ORM<EmailAddress> orm = new ORM<EmailAddress>();

        /// <summary>
        /// A null ID throws ArgumentNullException. An unknown ID returns null rather than throwing.
        /// </summary>
        public EmailAddress GetByID(AbstractUserContext userContext, string emailAddressID)
        {
            if ( emailAddressID == null )
            {
                throw new ArgumentNullException("emailAddressID");
            }

            log.Debug("Get the email address by ID {0}", emailAddressID);

            ORM<EmailAddress> orm = new ORM<EmailAddress>();

            return orm.Fetch(
                typeof(EmailAddress),
                new FieldWhereCondition("email_id", QueryMatchType.Equals, emailAddressID)
            ).FirstOrDefault() as EmailAddress;
        }

        public EmailAddress[] GetAllEmailForOwner(AbstractUserContext userContext, string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new ArgumentNullException("ownerId");
            }

            ContactInfoOwner contactInfoOwner = null;
            // A cache hit returns the owner's cached array without touching the database. A miss
            // queries owner_id through KeyFieldConverter and does not add the result to the cache.
            if(ContactInfoService.contactCache.TryGetValue(ownerId, out contactInfoOwner))
            {
                EmailAddress[] allEmailAddresses = contactInfoOwner.EmailAddresses;
                return allEmailAddresses;
            }
            
            ORM<EmailAddress> orm = new ORM<EmailAddress>();
            return orm.Fetch(
                new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId)
                {
                    FieldConverter = new KeyFieldConverter()
                }).ToArray(); 
        }

        /// <summary>
        /// Filtering applies only when the portal setting for the current mode is on:
        /// SecureContactsInEditMode when isReadonlyMode is false, SecureContactsInReadonlyMode when
        /// it is true. Otherwise the unfiltered array is returned as it stands, and it may be null.
        /// </summary>
        public  EmailAddress[] GetPermittedEmailAddressesForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode)
        {
            // If it's not the current user asking for contacts, and the settings are enforced, then narrow
            // the list of contacts to return to only those permitted for this currently logged-in user

            // Get all contacts for this owner (use the cache, too)
            EmailAddress[] allContactsForOwner = GetAllEmailForOwner(userContext, ownerID);

            // Check which mode we're currently in (edit mode vs readonly/visiting mode)
            if ((ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && !isReadonlyMode) ||
                (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode))
            {
                // Then only return the contacts this user should see, based on security across the list 
                // of the currently logged in visiter's groups

                // Start with an empty list
                List<EmailAddress> contactsPermittedForThisUser = new List<EmailAddress>();

                // A null owner list becomes empty here, so the filtered branch always returns an
                // array.
                foreach (EmailAddress address in allContactsForOwner ?? new EmailAddress[] { })
                {
                    if (address.IsSecured)
                    {
                        // This is a private contact, so only members of its groups can see it
                        foreach (Group userGroup in userContext.GetAccount().GetGroupsForCurrentAccount())
                        {
                            // A secured address with null Members is visible to no one in this
                            // branch. For example, with Members {G1, G2} and a user in G2 and G3,
                            // the address is added once, when G2 is reached.
                            if (address.Members != null && 
                                address.Members.Any(g => g == userGroup.GroupId))
                            {
                                // Then this user can see it, so add it
                                contactsPermittedForThisUser.Add(address);
                                // Leaving the group loop on the first match adds an address at
                                // most once, even when several of the user's groups match.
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
        /// Matches the address text exactly and returns the owner account of the first matching
        /// row, or null when no row has that address.
        /// </summary>
        public Account GetAccountOwnerOfEmail(AbstractUserContext userContext, string email)
        {
            ORM<EmailAddress> orm = new ORM<EmailAddress>();

            EmailAddress address = orm.Fetch(
                 typeof(EmailAddress),
                 new FieldWhereCondition("email_address", QueryMatchType.Equals, email)
         ).FirstOrDefault() as EmailAddress;

            Account account = null;
            if(address != null)
            {
                account = AccountService.Instance.GetByID(userContext, address.OwnerID);
            }

            return account;
        }

        /// <summary>
        /// Only addresses with a ContactPriorityID count, and the lowest ContactPriorityOrder wins.
        /// Ties keep array order because OrderBy is stable. Example: A (order 2), B (order 1) and C
        /// (no ID) give B. If no address has an ID, the result is null.
        /// </summary>
        public EmailAddress GetPrimaryEmailAddressForOwner(AbstractUserContext userContext, string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new ArgumentNullException("ownerId");
            }

            EmailAddress[] allAddresses = GetAllEmailForOwner(userContext, ownerId);
            EmailAddress primary = null;

            if (allAddresses != null && allAddresses.Length > 0)
            {
                var primaryAddresses = allAddresses.Where(e => !string.IsNullOrEmpty(e.ContactPriorityID));
                if (primaryAddresses.Any())
                {
                    primary = primaryAddresses.OrderBy(e => e.ContactPriorityOrder).First();
                }
            }

            return primary;
        }

        public EmailAddress GetPrimaryOrFirstEmailAddressForOwner(AbstractUserContext userContext, string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new ArgumentNullException("ownerId");
            }

            EmailAddress[] allAddresses = GetAllEmailForOwner(userContext, ownerId);
            EmailAddress primary = null;

            if (allAddresses != null && allAddresses.Length > 0)
            {
                var primaryAddresses = allAddresses.Where(e => !string.IsNullOrEmpty(e.ContactPriorityID));
                if (primaryAddresses.Any())
                {
                    primary = primaryAddresses.OrderBy(e => e.ContactPriorityOrder).First();
                }
            }

            // Falls back to the first address when none has a priority. If the owner has only C,
            // the result is C. The result is null only when the owner has no addresses.
            if (primary == null && allAddresses != null && allAddresses.Length > 0)
            {
                primary = allAddresses[0];
            }

            return primary;
        }

        /// <summary>
        /// Queries the database directly, skipping the cache, and returns whichever owner row the
        /// fetch yields first, or null.
        /// </summary>
        public EmailAddress GetEmailAddressForContactInfo(AbstractUserContext userContext, string ownerId)
        {
            if (ownerId == null)
            {
                throw new ArgumentNullException("ownerId");
            }

            ORM<EmailAddress> orm = new ORM<EmailAddress>();

            return orm.Fetch(
                typeof(EmailAddress),
                new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId)
                {
                    FieldConverter = new KeyFieldConverter()
                }
            ).FirstOrDefault() as EmailAddress;
        }
        /// <summary>
        /// A null address throws. Otherwise the object is handed to the ORM's Store as it stands.
        /// </summary>
        public void Save(AbstractUserContext userContext, EmailAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address object is null");
            }

            ORM<Address> orm = new ORM<Address>();
            orm.Store(address);
        }

        public void AddEmailAddress(AbstractUserContext userContext, EmailAddress emailAddress, string ownerId)
        {
            if (emailAddress == null)
            {
                throw new LoggedException("emailAddress cannot be null");
            }
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new LoggedException("ownerId cannot be null");
            }
            emailAddress.ContactInfoType = ContactInfoType.EmailAddress;
            // OwnerID is overwritten with ownerId before saving, so the row belongs to the given
            // owner whatever the object carried.
            emailAddress.OwnerID = ownerId;
            // Goes through Instance, the service registered with ServicesHolder, rather than
            // calling Save on this object directly.
            EmailAddressService.Instance.Save(userContext, emailAddress);
        }

        public void DeleteEmailAddress(AbstractUserContext userContext, EmailAddress emailAddress)
        {
            if (emailAddress == null)
            {
                throw new ArgumentNullException("emailAddress");
            }

            ORM<EmailAddress> orm = new ORM<EmailAddress>();
            orm.Delete(emailAddress);
        }

        /// <summary>
        /// A null or empty ownerId throws ArgumentNullException from GetAllEmailForOwner. The rows
        /// come from the cache when present and are deleted one at a time through DynamicORM.
        /// </summary>
        public void DeleteAllEmailAddressForOwner(AbstractUserContext userContext, string ownerId)
        {
            DynamicORM dynamicOrm = new DynamicORM();
            EmailAddress[] nameValues = GetAllEmailForOwner(userContext, ownerId);
            if (nameValues != null && nameValues.Any())
            {
                foreach (EmailAddress ic in nameValues)
                {
                    dynamicOrm.Delete(ic);
                }
            }
        }

        /// <summary>
        /// Acts as an upsert. A null emailAddress throws NullReferenceException at the EmailId
        /// check. If the ID resolves to a row, the incoming object is saved and ownerId is ignored.
        /// With an empty or unknown ID, the object is added under ownerId, which must then be
        /// non-empty.
        /// </summary>
        public void UpdateEmailAddress(AbstractUserContext userContext, EmailAddress emailAddress, string ownerId)
        {
            EmailAddress existingEmail = null; ;
            if (!string.IsNullOrEmpty(emailAddress.EmailId))
            {
                existingEmail = EmailAddressService.Instance.GetByID(userContext, emailAddress.EmailId);
            }

            if (existingEmail != null)
            {
                this.Save(userContext, emailAddress);
            }
            else
            {
                AddEmailAddress(userContext, emailAddress, ownerId);
            }
        }

        public EmailAddress AddEmailAddressFromEditorContext(AbstractUserContext userContext, String editorID, String ownerID)
        {
            EmailAddress address = null;
            // The as cast yields null when the editor's output is not an EmailAddress, and
            // AddEmailAddress then throws LoggedException.
            address = FormEditService.Instance.GetEditedObject(userContext, editorID).OutputValue as EmailAddress;
            AddEmailAddress(userContext, address, ownerID);
            return address;
        }
        #endregion

        public void Initialize()
        {
        }

        static Log log = new Log("Account");
    }
}
