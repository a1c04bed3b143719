/*
 * Provides the service behind OtherContact: seeding the fixed set of contact types, reading
 * contacts by ID or by owner, filtering secured contacts by group membership, and saving, adding,
 * updating and deleting them. Callers reach it through the static Instance, which ServicesHolder
 * creates lazily. Owner lookups first try ContactInfoService.contactCache and fall back to an ORM
 * query on owner_id, so every owner-based method (permitted list, delete-all, type lookup) sees
 * cached data when it is present. UpdateOtherContact chooses between Save and AddOtherContact
 * depending on whether the ID already exists in storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using Group = TorveNor.ServiceLayer.Services.Accounts.Group;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [AutoRegisterService("OtherContactService", typeof(IOtherContactService))]
    public class OtherContactService : AuthenticatedService, IOtherContactService, IInitializable
    {
        /// <summary>
        /// Every call asks ServicesHolder; the factory is invoked only when no IOtherContactService
        /// is registered yet.
        /// </summary>
        public static IOtherContactService Instance => ServicesHolder.GetService<IOtherContactService>(() => { return new OtherContactService(); });
        private static Log log = new Log("Account");

        /// <summary>
        /// Seeds the contact types under fixed IDs and can be run repeatedly: an ID that is already
        /// present is never inserted a second time.
        /// </summary>
        public void Initialize()
        {
            ORM<OtherContactType> ORM = new ORM<OtherContactType>();
            OtherContactType[] otherContacType = ORM.Fetch(true);

            // A null fetch result means no types could be read, so the else branch stores the
            // first five types unconditionally.
            if(otherContacType != null)
            {
                var skypeType = otherContacType.Where(ct => ct.OtherContactTypeId == "CONTACTTYPE.SKYPE").FirstOrDefault();
                if(skypeType == null)
                {
                    ORM.Store(new OtherContactType("CONTACTTYPE.SKYPE", "Skype", "OTHER CONTACT TYPE FOLDER"));
                }else
                {
                    // An existing record among the first five that has no CreatedBy is stored
                    // again unchanged; records that already have a CreatedBy are left alone.
                    if(skypeType.CreatedBy == null)
                    {
                        ORM.Store(skypeType);
                    }
                }

                var facebookType = otherContacType.Where(ct => ct.OtherContactTypeId == "CONTACTTYPE.FACEBOOK").FirstOrDefault();
                if(facebookType == null)
                {
                    ORM.Store(new OtherContactType("CONTACTTYPE.FACEBOOK", "Facebook", "OTHER CONTACT TYPE FOLDER"));
                }else
                {
                    if(facebookType.CreatedBy == null)
                    {
                        ORM.Store(facebookType);
                    }
                }

                var twitterType = otherContacType.Where(ct => ct.OtherContactTypeId == "CONTACTTYPE.TWITTER").FirstOrDefault();
                if(twitterType == null)
                {
                    ORM.Store(new OtherContactType("CONTACTTYPE.TWITTER", "Twitter", "OTHER CONTACT TYPE FOLDER"));
                }else
                {
                    if(twitterType.CreatedBy == null)
                    {
                        ORM.Store(twitterType);
                    }
                }

                var websiteType = otherContacType.Where(ct => ct.OtherContactTypeId == "CONTACTTYPE.WEBSITE").FirstOrDefault();
                if(websiteType == null)
                {
                    ORM.Store(new OtherContactType("CONTACTTYPE.WEBSITE", "Website", "OTHER CONTACT TYPE FOLDER"));
                }else
                {
                    if(websiteType.CreatedBy == null)
                    {
                        ORM.Store(websiteType);
                    }
                }

                var blogType = otherContacType.Where(ct => ct.OtherContactTypeId == "CONTACTTYPE.BLOG").FirstOrDefault();
                if(blogType == null)
                {
                    ORM.Store(new OtherContactType("CONTACTTYPE.BLOG", "Blog", "OTHER CONTACT TYPE FOLDER"));
                }else
                {
                    if(blogType.CreatedBy == null)
                    {
                        ORM.Store(blogType);
                    }
                }
            }else
            {
                ORM.Store(new OtherContactType("CONTACTTYPE.SKYPE", "Skype", "OTHER CONTACT TYPE FOLDER"));
                ORM.Store(new OtherContactType("CONTACTTYPE.FACEBOOK", "Facebook", "OTHER CONTACT TYPE FOLDER"));
                ORM.Store(new OtherContactType("CONTACTTYPE.TWITTER", "Twitter", "OTHER CONTACT TYPE FOLDER"));
                ORM.Store(new OtherContactType("CONTACTTYPE.WEBSITE", "Website", "OTHER CONTACT TYPE FOLDER"));
                ORM.Store(new OtherContactType("CONTACTTYPE.BLOG", "Blog", "OTHER CONTACT TYPE FOLDER"));
            }


            //Create other contacts (if not exist)
            var phoneType = (otherContacType ?? new OtherContactType[]{}).FirstOrDefault(ct => ct.OtherContactTypeId == "CONTACTTYPE.PHONE");
            // The null-coalesce to an empty array means all seven of these types are stored
            // whenever the fetch returned null. Unlike the first five, existing records here are
            // never re-stored, whatever their CreatedBy.
            if(phoneType == null)
            {
                ORM.Store(new OtherContactType("CONTACTTYPE.PHONE", "Phone", "OTHER CONTACT TYPE FOLDER"));
            }

            var pagerType = (otherContacType ?? new OtherContactType[]{}).FirstOrDefault(ct => ct.OtherContactTypeId == "CONTACTTYPE.PAGER");
            if(pagerType == null)
            {
                ORM.Store(new OtherContactType("CONTACTTYPE.PAGER", "Pager", "OTHER CONTACT TYPE FOLDER"));
            }

            var faxType = (otherContacType ?? new OtherContactType[]{}).FirstOrDefault(ct => ct.OtherContactTypeId == "CONTACTTYPE.FAX");
            if(faxType == null)
            {
                ORM.Store(new OtherContactType("CONTACTTYPE.FAX", "Fax", "OTHER CONTACT TYPE FOLDER"));
            }

            var emailType = (otherContacType ?? new OtherContactType[]{}).FirstOrDefault(ct => ct.OtherContactTypeId == "CONTACTTYPE.EMAIL");
            if(emailType == null)
            {
                ORM.Store(new OtherContactType("CONTACTTYPE.EMAIL", "Email", "OTHER CONTACT TYPE FOLDER"));
            }

            var msnType = (otherContacType ?? new OtherContactType[]{}).FirstOrDefault(ct => ct.OtherContactTypeId == "CONTACTTYPE.MSN");
            if(msnType == null)
            {
                ORM.Store(new OtherContactType("CONTACTTYPE.MSN", "MSN", "OTHER CONTACT TYPE FOLDER"));
            }

            var googleType = (otherContacType ?? new OtherContactType[]{}).FirstOrDefault(ct => ct.OtherContactTypeId == "CONTACTTYPE.GoogleTalk");
            if(googleType == null)
            {
                ORM.Store(new OtherContactType("CONTACTTYPE.GoogleTalk", "GoogleTalk", "OTHER CONTACT TYPE FOLDER"));
            }

            var imoType = (otherContacType ?? new OtherContactType[]{}).FirstOrDefault(ct => ct.OtherContactTypeId == "CONTACTTYPE.IMOther");
            if (imoType == null)
            {
                ORM.Store(new OtherContactType("CONTACTTYPE.IMOther", "IMOther", "OTHER CONTACT TYPE FOLDER"));
            }
        }

        /// <summary>
        /// Only null is rejected; any other ID, including an empty one, goes to the ORM key fetch.
        /// </summary>
        public OtherContact GetByID(AbstractUserContext userContext, string otherContactID)
        {
            if (otherContactID == null)
            {
                throw new ArgumentNullException("otherContactID");
            }
            log.Debug("Get the other contact by ID {0}", otherContactID);

            ORM<OtherContact> orm = new ORM<OtherContact>();
            return orm.Fetch(otherContactID);
        }


        /// <summary>
        /// Both null and empty owner IDs throw ArgumentNullException.
        /// </summary>
        public OtherContact[] GetAllOtherContactsForOwner(AbstractUserContext userContext, string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                throw new ArgumentNullException("ownerId");
            }

            ContactInfoOwner contactInfoOwner = null;
            // A cache hit returns the owner's cached OtherContacts array directly without querying
            // storage.
            if(ContactInfoService.contactCache.TryGetValue(ownerId, out contactInfoOwner))
            {
                return contactInfoOwner.OtherContacts;
            }

            // On a cache miss, owner_id is matched through KeyFieldConverter, the same converter
            // the entity uses for its type key.
            ORM<OtherContact> ORM = new ORM<OtherContact>();
            
            return ORM.Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId) { FieldConverter = new KeyFieldConverter() });
        }

        /// <summary>
        /// Filtering applies only when the portal setting for the current mode is on:
        /// SecureContactsInEditMode when isReadonlyMode is false, SecureContactsInReadonlyMode when
        /// it is true.
        /// </summary>
        public OtherContact[] GetPermittedOtherContactsForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode)
        {
            OtherContact[] otherContacts = this.GetAllOtherContactsForOwner(userContext, ownerID);
            if (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && !isReadonlyMode ||
                ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode)
            {
                List<OtherContact> returnContacts = new List<OtherContact>();
                // A null list becomes an empty result inside the filtering branch but is returned
                // as null from the unfiltered branch.
                foreach (var contact in otherContacts ?? new OtherContact[0])
                {

                    // Unsecured contacts are always kept; a secured one is kept only if one of the
                    // caller's groups appears in its Members.
                    if (contact.IsSecured)
                    {
                        foreach (Group group in userContext.GetAccount().GetGroupsForCurrentAccount())
                        {
                            // For example, with Members ["G1"] and caller groups G2 then G1, the
                            // contact is added on the second group and the break stops it from
                            // being added twice.
                            if (contact.Members != null && contact.Members.Any(g => g == group.GroupId))
                            {
                                returnContacts.Add(contact);
                                break;
                            }
                        }
                    }
                    else
                    {
                        returnContacts.Add(contact);
                    }
                }

                return returnContacts.ToArray();
            }
            else
            {
                return otherContacts;
            }
        }

        /// <summary>
        /// Stores the entity as given, with no ownership or type changes; a null contact throws.
        /// </summary>
        public void Save(AbstractUserContext userContext, OtherContact otherContact)
        {
            if (otherContact == null)
            {
                throw new ArgumentNullException("otherContact");
            }

            ORM<OtherContact> orm = new ORM<OtherContact>();

            orm.Store(otherContact);
        }

        /// <summary>
        /// Sets the owner and then saves through the registered Instance rather than this object,
        /// so a replacement service would handle the save.
        /// </summary>
        public void AddOtherContact(AbstractUserContext userContext, OtherContact otherContact, string ownerId)
        {
            if (otherContact == null)
            {
                throw new LoggedException("otherContact cannot be null");
            }

            otherContact.ContactInfoType = ContactInfoType.Other;
            otherContact.OwnerID = ownerId;

            Instance.Save(userContext, otherContact);
        }

        /// <summary>
        /// Returns the first contact stored for the owner, or null when there is none; it always
        /// queries storage and ignores the contact cache.
        /// </summary>
        public OtherContact GetOtherContactForContactInfo(AbstractUserContext userContext, string ownerId)
        {
            if (ownerId == null)
            {
                throw new ArgumentNullException("owner_id");
            }

            ORM<OtherContact> orm = new ORM<OtherContact>();

            return (OtherContact) orm.Fetch(typeof(OtherContact), new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId) { FieldConverter = new KeyFieldConverter() }).FirstOrDefault();
        }

        /// <summary>
        /// Reads otherContact.OtherContactId straight away, so a null contact throws a
        /// NullReferenceException.
        /// </summary>
        public void UpdateOtherContact(AbstractUserContext userContext, OtherContact otherContact, string ownerId)
        {
            OtherContact savedOtherContact = null;
            if(!string.IsNullOrEmpty(otherContact.OtherContactId))
            {
                savedOtherContact = Instance.GetByID(userContext, otherContact.OtherContactId);
            }

            // An ID found in storage means overwrite; an empty ID or one not yet stored goes to
            // AddOtherContact, which assigns ownerId.
            if(savedOtherContact != null)
            {
                this.Save(userContext, otherContact);
            }
            else
            {
                this.AddOtherContact(userContext, otherContact, ownerId);
            }
        }

        /// <summary>
        /// Rejects null; otherwise the ORM deletes the given instance.
        /// </summary>
        public void DeleteOtherContact(AbstractUserContext userContext, OtherContact otherContact)
        {
            if (otherContact == null)
            {
                throw new ArgumentNullException("otherContact");
            }

            ORM<OtherContact> orm = new ORM<OtherContact>();

            orm.Delete(otherContact);
        }

        /// <summary>
        /// Deletes each contact one at a time through DynamicORM; an empty owner ID throws from
        /// GetAllOtherContactsForOwner before anything is removed.
        /// </summary>
        public void DeleteAllOtherContactForOwner(AbstractUserContext userContext, string ownerId)
        {
            DynamicORM orm = new DynamicORM();

            // Contacts may come from the cache, so this deletes whatever the cache currently holds
            // for the owner.
            OtherContact[] otherContacts = GetAllOtherContactsForOwner(userContext, ownerId);
            if (otherContacts != null && otherContacts.Count() > 0)
            {
                foreach (OtherContact otherContact in otherContacts)
                {
                    orm.Delete(otherContact);
                }
            }
        }

        /// <summary>
        /// Returns the owner's first contact of the type found below, or null when the owner has no
        /// contacts, the type is missing or no contact uses it.
        /// </summary>
        public OtherContact GetTwitterOtherContactForOwner(AbstractUserContext userContext, string ownerId)
        {
            OtherContact[] contacts = GetAllOtherContactsForOwner(userContext, ownerId);
            if (contacts != null && contacts.Count() > 0)
            {
                ORM<OtherContactType> ORM = new ORM<OtherContactType>();
                // The type is found by matching entity_name against a fixed string rather than by
                // its seeded ID.
                OtherContactType twitterType = ORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, "Twitter")).FirstOrDefault();
                if (twitterType != null)
                {
                    return contacts.FirstOrDefault(o => o.OtherContactTypeId == twitterType.OtherContactTypeId);
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the object currently held by the given form editor as a new contact of the owner.
        /// </summary>
        public OtherContact AddOtherContactFromEditorContext(AbstractUserContext userContext, string editorID, string ownerID)
        {
            OtherContact newOtherContact = null;
            // The as cast yields null if the edited object is not an OtherContact, which makes
            // AddOtherContact throw a LoggedException.
            newOtherContact = FormEditService.Instance.GetEditedObject(userContext, editorID).OutputValue as OtherContact;

            this.AddOtherContact(userContext, newOtherContact, ownerID);    

            return newOtherContact;
        }
    }
}
