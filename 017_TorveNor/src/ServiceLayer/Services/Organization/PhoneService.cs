using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// Phone services class
    /// </summary>
	[AutoRegisterService("PhoneService", typeof(IPhoneService))]
	public class PhoneService : AuthenticatedService, IPhoneService
	{
		/// <summary>
		/// The current phone service
		/// </summary>
		public static IPhoneService Instance
		{
			get
			{
				// The holder's factory runs only when no IPhoneService is registered.
				return TorveNor.Utilities.ServicesHolder.GetService<IPhoneService>(() => new PhoneService());
			}
		}
		private static Log log = new Log("Account");
		/// <summary>
		/// One ORM per service instance, used for every phone read and write made here.
		/// </summary>
		private ORM<Phone> orm = new ORM<Phone>();

        /// <summary>
        /// Get the phone number by ID.
        /// </summary>
        /// <param name="phoneNumberID">Phone number ID</param>
        /// <returns>Phone number</returns>
		public Phone GetByID(AbstractUserContext userContext, string phoneNumberID)
		{
            if (phoneNumberID == null)
            {
                throw new ArgumentNullException("phoneNumberID");
            }
            log.Debug("Get the phone number by ID {0}", phoneNumberID);
            // Returns null when no row has this id, and also when the fetched object is not a
            // Phone.
            return orm.Fetch(typeof(Phone), new WhereCondition[] { new FieldWhereCondition("phone_id", QueryMatchType.Equals, phoneNumberID) }, false, false, false).FirstOrDefault() as Phone;
		}

		/// <summary>
		/// Gets all the phone numbers for a Person
		/// </summary>
		/// <param name="ownerId">Owner id</param>
		/// <returns>Phone number for the Person</returns>
		public Phone[] GetAllPhoneForOwner(AbstractUserContext userContext, string ownerId)
		{
            // An empty owner id is rejected as well as a null one, because it could never match a
            // stored owner.
            if (String.IsNullOrEmpty(ownerId)) {
                throw new ArgumentNullException("ownerId");
			}

			// Since Getting list of phones is a very common task
			// lookup cache first so this operation becomes faster
			ContactInfoOwner owner = null;
            // A cached owner is returned without querying the database, so these phones are only
            // as current as the cache entry.
            if (ContactInfoService.contactCache.TryGetValue(ownerId, out owner)) { 
                return owner.Phones;
            }

            // The key converter lets the owner id string be compared with the stored key column.
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId) { FieldConverter = new KeyFieldConverter() } }, false, false);
		}

        /// <summary>
        /// Gets all the phoneNumbers a user can get permission to see
        /// </summary>
        /// <param name="userContext">UserContext</param>
        /// <param name="ownerID">Owner format id</param>
        /// <param name="isReadonlyMode">Whether the contacts are shown read only</param>
        /// <returns>Phones</returns>
        public Phone[] GetPermittedPhonesForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode)
        {
            var phones = GetAllPhoneForOwner(userContext, ownerID);

            // Filtering applies only when the portal settings secure contacts for the current
            // mode, either edit or read only; otherwise every phone is returned unchanged.
            if ((ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInEditMode && !isReadonlyMode) ||
                (ModuleSettingsAccessor<PortalSettings>.GetSettings().SecureContactsInReadonlyMode && isReadonlyMode)
            )
            {
                List<Phone> addList = new List<Phone>();
                // The phone list may be null, for example from a cached owner, so an empty array
                // is used and an empty result comes back.
                foreach (Phone phone in (phones) ?? new Phone[] { })
                {
                    if (phone.IsSecured)
                    {
                        // Groups are fetched only for secured phones, so an owner with no secured
                        // numbers needs no account lookup.
                        var groups = userContext.GetAccount().GetGroupsForCurrentAccount();
                        foreach (Group group in groups)
                        {
                            // A secured phone is shown only if one of the user's groups is among
                            // its members; a phone with no member list is never shown. The break
                            // stops the same phone from being added twice.
                            if (phone.Members != null && phone.Members.Any((g) => g == group.GroupId))
                            {
                                addList.Add(phone);
                                break;
                            }
                        }
                    }
                    else
                    {
                        addList.Add(phone);
                    }
                }
                return addList.ToArray();
            }

            return phones;
        }

		/// <summary>
		/// Get the primary phone number for a Person
		/// </summary>
		/// <param name="ownerId">Owner id</param>
		/// <returns>Required phone number</returns>
		public Phone GetPrimaryPhoneForOwner(AbstractUserContext userContext, string ownerId)
		{
            if (String.IsNullOrEmpty(ownerId)) {                
                throw new ArgumentNullException("ownerId");
			}
            var phones = GetAllPhoneForOwner(userContext, ownerId);
            Phone returnPhone = null;
			// Phones without a priority id are never chosen, so an owner whose phones all lack a
			// priority gets null.
			if (phones != null && phones.Length > 0)
			{
				var validPhones = phones.Where(p => !String.IsNullOrEmpty(p.ContactPriorityID));
				if (validPhones.Any())
				{
					// The lowest priority order wins. With orders 2 and 1, the phone with order 1
					// is returned.
					returnPhone = validPhones
					.OrderBy(p => p.ContactPriorityOrder)
					.First();
				}
			}
			return returnPhone;
		}

		/// <summary>
		/// Gets the primary phone or first phone for a print
		/// </summary>
		/// <param name="userContext">UserContext</param>
		/// <param name="ownerId">owner Format ID</param>
		/// <returns>Phone</returns>
		public Phone GetPrimaryOrFirstPhoneForOwner(AbstractUserContext userContext, string ownerId)
		{
			// Same priority choice as the primary lookup, but falls back to the first stored phone
			// so a printout still has a number.
			if (string.IsNullOrEmpty(ownerId))
				throw new ArgumentNullException("ownerId");
			var phones = GetAllPhoneForOwner(userContext, ownerId);
			Phone returnPhone = null;
			if (phones != null && phones.Length > 0)
			{
				var validPhones = phones.Where(p => !String.IsNullOrEmpty(p.ContactPriorityID));
				if (validPhones.Any())
				{
					returnPhone = validPhones
						.OrderBy(p => p.ContactPriorityOrder)
						.First();
				}
			}
			// Only when no phone has a priority id; the first element is the first phone in the
			// fetched or cached order.
			if (returnPhone == null && phones != null && phones.Length > 0)
				returnPhone = phones[0];

			return returnPhone;
		}

		/// <summary>
		/// Gets the primary phone or first phone for a phone number of type mobile
		/// </summary>
		/// <param name="userContext">UserContext</param>
		/// <param name="ownerId">owner Format ID</param>
		/// <returns>Phone</returns>
		public Phone GetPrimaryOrFirstMobilePhoneForOwner(AbstractUserContext userContext, string ownerId)
		{
			if (string.IsNullOrEmpty(ownerId))
				throw new ArgumentNullException("ownerId");
			var phones = GetAllPhoneForOwner(userContext, ownerId);
			Phone returnPhone = null;
			if (phones != null && phones.Length > 0)
			{
				// Only mobile phones are considered, so an owner with only landlines gets null
				// even when those have priorities.
				var mobilePhones = phones.Where( (p) => p.TypeOfPhone == PhoneType.Mobile);
				if (mobilePhones.Any())
				{
					var priorityPhones = mobilePhones.Where(p => !String.IsNullOrEmpty(p.ContactPriorityID));
					if (priorityPhones.Any())
					{
						returnPhone = priorityPhones
							.OrderBy(p => p.ContactPriorityOrder)
							.First();
					}
					// No mobile has a priority id, so the first mobile in list order is used.
					if (returnPhone == null)
						returnPhone = mobilePhones.First();
				}   
			}
			return returnPhone;
		}

		/// <summary>
		/// Get the PhoneNumber for the given id
		/// </summary>
		/// <param name="userContext">UserContext</param>
		/// <param name="ownerId">OwnerId</param>
		/// <returns>Phone</returns>
		public Phone GetPhoneForContactInfo(AbstractUserContext userContext, string ownerId)
		{
			if (ownerId == null)
				throw new ArgumentNullException("ownerId");

			// Returns only the first matching row, so an owner with several phones gets one of
			// them.
			return orm.Fetch(typeof(Phone), new WhereCondition[] { new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId) { FieldConverter = new KeyFieldConverter() } }, false, false, false).FirstOrDefault() as Phone;
		}

		/// <summary>
		/// Saves the Phone
		/// </summary>
		/// <param name="userContext">User context</param>
		/// <param name="phone">Phone object</param>
		public void Save(AbstractUserContext userContext, Phone phone)
		{
			if (phone == null)
				throw new ArgumentNullException("phone");

			orm.Store(phone);
		}
		/// <summary>
		/// Adds the Phone for an id
		/// </summary>
        /// <param name="userContext">User context</param>
		/// <param name="phone">Phone object</param>
		/// <param name="ownerId">ID of the user</param>
		public void AddPhone(AbstractUserContext userContext, Phone phone, string ownerId)
		{
			if (phone == null)
			{
				throw new LoggedException("phone cannot be null");
			}
			if (String.IsNullOrEmpty(ownerId))
			{
				throw new LoggedException("ownerId cannot be null");
			}
			
			// The type and owner are set here so a phone from any caller is stored as a phone
			// contact of this owner.
			phone.ContactInfoType = ContactInfoType.Phone;
			phone.OwnerID = ownerId;
			Save(userContext, phone);
		}

		/// <summary>
		/// Deletes the phone
		/// </summary>
		/// <param name="userContext">User context</param>
		/// <param name="phone">Phone entity to be deleted</param>
		public void DeletePhone(AbstractUserContext userContext, Phone phone)
		{
			if (phone == null)
				throw new ArgumentNullException("phone");

			orm.Delete(phone);
		}

		/// <summary>
		/// Deletes the all phone's for an owner
		/// </summary>
		/// <param name="userContext">User context</param>
		/// <param name="ownerId">Owner id</param>
		public void DeleteAllPhoneForOwner(AbstractUserContext userContext, string ownerId)
		{
			// A separate DynamicORM performs these deletes, not the service's typed ORM.
			var defaultORMapper = new DynamicORM();
            // The list may come from the contact cache, so phones missing from the cache are not
            // deleted.
            var phones = GetAllPhoneForOwner(userContext, ownerId);
			if (phones != null && phones.Any())
			{
				foreach (Phone phone in phones)
				{
					defaultORMapper.Delete(phone);
				}
			}
		}

		/// <summary>
		/// Updates the phone details
		/// </summary>
		/// <param name="userContext">User context</param>
		/// <param name="phone">Phone object</param>
		/// <param name="ownerId">Person id</param>
		public void UpdatePhone(AbstractUserContext userContext, Phone phone, string ownerId)
		{
			Phone existingPhone = null;
			// A phone without an id is always added as new. With an id, it is updated only if that
			// id is already stored.
			if (!string.IsNullOrEmpty(phone.PhoneId))
				existingPhone = Instance.GetByID(userContext, phone.PhoneId);

			if (existingPhone != null)
				Save(userContext, phone);
			else
				AddPhone(userContext, phone, ownerId);
		}

		/// <summary>
		/// Adds Phone to the specified editorID
		/// </summary>
		/// <param name="userContext">User context</param>
		/// <param name="editorID">Editor Id</param>
		/// <param name="ownerID">Person id</param>
		/// <param name="type">Phone Type</param>
        /// <param name="isValidPhoneType">Whether the given phone type is valid</param>
		/// <returns>Phone object for editor context</returns>
		public Phone AddPhoneFromEditorContext(AbstractUserContext userContext, string editorID, string ownerID, PhoneType type, bool isValidPhoneType)
		{
			Phone phone = null;
			
			// The edited object comes from the form editor session; anything other than a Phone
			// results in null.
			phone = (FormEditService.Instance.GetEditedObject(userContext, editorID).OutputValue as Phone);

			// The type is overwritten only when the caller marks it as valid; otherwise the type
			// chosen in the editor stays.
			if(phone != null && isValidPhoneType)
            {
				phone.TypeOfPhone = type;
			}

			AddPhone(userContext, phone, ownerID);

			return phone;
		}
	}
}
