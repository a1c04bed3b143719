/*
 * Base class for contact details that are stored against an owner ID. A priority is kept as a key,
 * and editors see it as a name; ContactPriorityService lookups translate between the two in both
 * directions. The priority's order is read on demand and then kept. GetValidationIssues requires a
 * secured contact to list at least one group. After a save or delete, the entity is added to or
 * removed from the ContactInfoService cache under OwnerID, so OwnerID must be set before either
 * call.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.Organization
{
	[DataContract]
	[Writable]
	[ORMEntity]
	[KnownType(typeof(Address))]
	[KnownType(typeof(Phone))]
	[KnownType(typeof(EmailAddress))]
	[KnownType(typeof(InstantMessengerAddress))]
	[KnownType(typeof(OtherContact))]
	public abstract class AbstractContactEntity: BaseORMEntity, IValidationSource
	{
		[ORMField]
		[WritableValue]
		private bool isSecured;

		[ORMField(typeof(KeyFieldConverter))]
		[WritableValue]
		string contactPriorityID;

		[ORMField(typeof(KeyFieldConverter))]
		[ORMFieldIndex("owner_id_INDEX", false)]
		[WritableValue]
		string ownerID;

		/// <summary>
		/// Group list is stored as one XML-serialized column, and GetValidationIssues checks it
		/// only while IsSecured is true.
		/// </summary>
		[ORMField(typeof(ORMXmlSerializedFieldConverter))]
		[WritableValue]
		string[] members;

		[DataMember]
		[PropertyHidden]
		public abstract ContactInfoType ContactInfoType { get; set; }

		[DataMember]
		[PropertyHidden(false)]
		[ExcludeInDescription]
		public string ContactPriorityID
		{
			get => this.contactPriorityID;
			set => this.contactPriorityID = value;
		}

		[DataMember]
		[SelectStringEditor("ContactPriorityNames", SelectStringEditorType.DropdownList, true)]
		[PropertyClassification(new string[] { "Contact Information" }, "Priority", 1)]
		public string ContactPriorityName
		{
			get => GetContactPriorityName();
			set => SetContactPriorityID(value);
		}

		[PropertyHidden]
		[ExcludeInDescription]
		public string[] ContactPriorityNames
		{
			get => GetAllContactPriorityNames();
		}

		/// <summary>
		/// Starts at -1 until a value is assigned. ContactInfoOwner.SetContactItemsOrder writes
		/// each item's 0-based position here.
		/// </summary>
		[ORMField]
		[WritableValue]
		int contactPreferenceOrder = -1;

		[DataMember]
		[PropertyHidden(false)]
		public int ContactPriorityOrder
		{
			get
			{
				// The first successful lookup saves PriorityOrder in the backing field, so later
				// reads skip the service. If the ID is empty or no priority is found, -1 is
				// returned and the lookup is tried again on the next read.
				if (contactPriorityOrder == -1 && !string.IsNullOrEmpty(ContactPriorityID))
				{
					var contactPriority = ContactPriorityService.Instance.GetByID(new SystemUserContext(), ContactPriorityID);
					if (contactPriority != null)
						return contactPriorityOrder = contactPriority.PriorityOrder;
				}
				return contactPriorityOrder;
			}
			// The order always comes from the priority record, so any assigned value is discarded.
			set { }//do nothing, don't allow for the value to be set
		}
		/// <summary>
		/// Holds the resolved priority order; -1 means it has not been resolved yet.
		/// </summary>
		int contactPriorityOrder = -1;

		string[] GetAllContactPriorityNames()
		{
			// Supplies the dropdown choices for ContactPriorityName, filtered by the current
			// user's context rather than the system context used elsewhere.
			return ContactPriorityService.Instance.GetAll(UserContextHolder.GetCurrent()).Select(cp => cp.EntityName).ToArray();
		}

		string GetContactPriorityName()
		{
			if (!string.IsNullOrEmpty(ContactPriorityID))
			{
				// Returns null when there is no ID or the ID matches no priority.
				var contactPriority = ContactPriorityService.Instance.GetByID(new SystemUserContext(), ContactPriorityID);
				if (contactPriority != null)
					return contactPriority.EntityName;
			}
			return null;
		}

		void SetContactPriorityID(string entityName)
		{
			// A null or empty name clears the priority. A name that matches no priority leaves the
			// existing ID unchanged.
			if (string.IsNullOrEmpty(entityName))
			{
				ContactPriorityID = null;
				return;
			}
			var contactPriority = ContactPriorityService.Instance.GetContactPriorityByName(new SystemUserContext(), entityName);
			if (contactPriority != null)
				ContactPriorityID = contactPriority.ID;
		}

		[DataMember]
		[PropertyClassification(new string[] { "Contact Information" }, "Is Secured", 3)]
		public bool IsSecured
		{
			get { return isSecured; }
			set { isSecured = value; }
		}

		[PropertyClassification(new string[] { "Contact Information" }, "Select Groups", 4)]
		[SelectGroupsEditor]
		[BooleanPropertyHidden("IsSecured", false)]
		[DataMember]
		[WritableValue]
		public string[] Members
		{
			get => this.members;
			set => this.members = value;
		}

		public virtual ValidationIssue[] GetValidationIssues()
		{
			var issues = new List<ValidationIssue>();

			if (IsSecured)
			{
				// A secured contact whose Members is null or empty yields one Fatal issue tied to
				// Members. An unsecured contact yields an empty array.
				if (Members == null || (Members != null && Members.Length == 0))
				{
					issues.Add(new ValidationIssue(this, "Atleast One Group Must Be Selected", "If contact is secured, then atleast one group must be selected", BreakLevel.Fatal, nameof(Members)));
				}
			}

			return issues.ToArray();
		}

		[DataMember]
		[PropertyHidden]
		public string OwnerID
		{
			get => this.ownerID;
			set => this.ownerID = value;
		}

		[DataMember]
		[PropertyClassification(new string[] { "Contact Information" }, "Contact Preference Order", 0)]
		public int ContactPreferenceOrder
		{
			get => this.contactPreferenceOrder;
			set => this.contactPreferenceOrder = value;
		}

		public override void AfterSave()
		{
			base.AfterSave();
			ContactInfoService.AddToCache(OwnerID, this);
		}

		public override void AfterDelete()
		{
			base.AfterDelete();
			ContactInfoService.RemoveFromCache(OwnerID, this);
		}
	}
}
