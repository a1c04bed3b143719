/*
 * Phone is a contact entity that the ORM attributes persist and the portal can edit, export and
 * validate. Each property reads and writes a private field, except ContactInfoType, which is
 * fixed. Setting IsPrimary also gives the phone the highest contact priority. The Edit and Delete
 * actions call PhoneService and then send a "ContactInfoChangedEventID" client event.
 * GetValidationIssues checks the digits in the phone number.
 */
using AngleSharp.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// Phone entity class
    /// </summary>
    [DataContract]
    [ORMEntity("phone", OldName = ("entity_phone"))]
    [Writable]
    [CategoryClassification(0, "Phone Information")]
    [CategoryClassification(1, "Contact Information")]
    [Exportable]
	[ValidationRules]
	public class Phone : AbstractContactEntity, IPlatformEntity , IValidationSource
	{
		/// <summary>
		/// Primary key, exposed as PhoneId. FetchPhoneNumber and DeletePhoneNumber look the stored
		/// record up by this value.
		/// </summary>
		[ORMPrimaryKeyField]
		[WritableValue]
		private string phoneID;

		/// <summary>
		/// Stored through EnumFieldConverter, not as a plain column value.
		/// </summary>
		[ORMField(typeof(EnumFieldConverter))]
		[WritableValue]
		private PhoneType typeOfPhone;

		[ORMField("is_primary")]
		[WritableValue]
		private bool isPrimary;

		[ORMField]
		[WritableValue]
		private bool acceptSMS;

		[ORMField]
		[WritableValue]
		private bool hasExtension;

		[ORMField]
		[WritableValue]
		private string extension;

		[ORMField("phone_number")]
		[WritableValue]
		private string phoneNumber;
		
		[ORMField]
		[WritableValue]
		private string smsCarrier;

        /// <summary>
        /// ToString method calls
        /// </summary>
        /// <returns>Phone Number</returns>
        public override string ToString()
        {
            // Returns null for a Phone made with the parameterless constructor until PhoneNumber
            // is set.
            return PhoneNumber;
        }

        /// <summary>
		/// Phone class constructor
		/// </summary>
		public Phone()
		{ }

		/// <summary>
		/// Parameterized constructor for phone class
		/// </summary>
		/// <param name="phoneNumber">Phone Number</param>
		/// <param name="phoneType">Phone Type</param>
		public Phone(string phoneNumber, PhoneType phoneType)
		{
			PhoneNumber = phoneNumber;
			TypeOfPhone = phoneType;
		}

		/// <summary>
		/// Gets or sets the Phone's identifier.
		/// </summary>
		[DataMember]
		[PropertyHidden(false)]
		public string PhoneId
		{
			get { return phoneID; }
			set { phoneID = value; }
		}

		/// <summary>
		/// Gets or sets the Phone's number.
		/// </summary>
		[DataMember]
		[PropertyClassification(new string[] { "Phone Information" }, "Phone Number", 0)]
        [RequiredProperty("Phone number is required")]
		public string PhoneNumber
		{
			get { return phoneNumber; }
			set { phoneNumber = value; }
		}

		/// <summary>
		/// Gets or sets the phone type.
		/// </summary>
		[DataMember]
		[PropertyClassification(new string[] { "Phone Information" }, "Type of Phone", 1)]
		public PhoneType TypeOfPhone
		{
			get { return typeOfPhone; }
			set { typeOfPhone = value; }
		}
		
		/// <summary>
		/// Gets or sets the primary phone.
		/// </summary>
		[DataMember]
		[PropertyClassification(new string[] { "Phone Information" }, "Preferred Voice Contact", 2)]
		public bool IsPrimary
		{
			get { return isPrimary; }
			// The value is stored before SetHighestContactPriority runs, because that method reads
			// IsPrimary. Called in the other order, it would act on the old value. Setting false
			// leaves an existing ContactPriorityID in place.
			set {
				isPrimary = value;
				SetHighestContactPriority();
			}
		}

        /// <summary>
        /// Gets or sets whether to accept SMS or not
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Phone Information" }, "Accept SMS", 3)]
        public bool AcceptSMS
        {
            get { return acceptSMS; }
            set { acceptSMS = value; }
        }

		/// <summary>
		/// Gets or sets the SMS Carrier name.
		/// </summary>
		[DataMember]
		[PropertyClassification(new string[] { "Phone Information" }, "SMS Carrier", 4)]
		[SelectStringEditor("SMSCarriers", SelectStringEditorType.DropdownList)]
		[BooleanPropertyHidden(nameof(AcceptSMS), false)]
		public string SmsCarrier
		{
			get { return smsCarrier; }
			set { smsCarrier = value; }
		}

		/// <summary>
		/// Gets the all SMS Carrier names.
		/// </summary>
		[PropertyHidden]
		[ExcludeInDescription]
		public string[] SMSCarriers
		{
			get
			{
				// Queries the carrier table on every read, with no caching. SmsCarrier's
				// SelectStringEditor names this property as the source of its dropdown list.
				ORM<SMSCarrier> orm = new ORM<SMSCarrier>();
				SMSCarrier[] sMSCarriers = orm.Fetch(false, false);

				if (sMSCarriers != null && sMSCarriers.Length > 0)
				{
					return sMSCarriers.Select((carrier) => carrier.EntityName).ToArray();
				}
				// Returns null, not an empty array, when no carriers are stored.
				return null;
			}
		}

        /// <summary>
        /// Gets or sets the HasExtension property
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Phone Information" }, "Has Extension", 6)]
        public bool HasExtension
        {
            get { return hasExtension; }
            set { hasExtension = value; }
        }

        /// <summary>
        /// Gets or sets the extension.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Phone Information" }, "Extension", 7)]
        [BooleanPropertyHidden(nameof(HasExtension), false)]
        public string Extension
        {
            get { return extension; }
            set { extension = value; }
        }

        /// <summary>
        /// Gets the class name
        /// </summary>
        /// <returns>Class Name</returns>
        public string GetEntityShortName()
		{
			// The runtime type name is split at its camel-case boundaries, so a subclass reports
			// its own name.
			return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
		}

		/// <summary>
		/// Gets the description
		/// </summary>
		/// <returns></returns>
		public string GetEntityDescription()
		{
			return null;
		}

		/// <summary>
		/// Gets the action list
		/// </summary>
		/// <param name="types">Action types</param>
		/// <returns>Entity actions</returns>
		public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			// A new list is built on each call, always Edit then Delete, whatever types are
			// passed. The delegates are bound to this instance.
			List<BaseActionType> actions = new List<BaseActionType>();
			// Edit
			actions.Add(new EditObjectAction(
				forType: typeof(Phone),
				name: "Edit",
				description: "Edits the phone number",
				category: null,
				title: "Edit Phone Number",
				getValue: FetchPhoneNumber,
				setValue: UpdatePhoneNumber)
			{
				OkActionName = "SAVE",
				CancelActionName = null,
			});
			// Delete
			actions.Add(new YesNoAction(name: "Delete",
				description: "Deletes a phone number",
				invokeServiceMethod: DeletePhoneNumber,
				title: "Delete Phone Number",
				label: "Are you sure you want to delete this?"));
			return actions.ToArray();
		}

		private Phone FetchPhoneNumber()
		{
            // Reads with a system context, not the caller's. GetByID returns null when no stored
            // row has this PhoneId.
            SystemUserContext systemUC = new SystemUserContext();
            return PhoneService.Instance.GetByID(systemUC, this.PhoneId);
		}

		private void UpdatePhoneNumber(AbstractUserContext userContext, object phoneData)
		{
			// Throws InvalidCastException if the edited value is not a Phone. UpdatePhone is
			// passed a null owner, so a phone with no stored record reaches AddPhone, which throws
			// LoggedException.
			Phone ePhone = (Phone)phoneData;
			PhoneService.Instance.UpdatePhone(userContext, ePhone, null);
			// Only the id is sent. The event is raised after the store, so listeners that reload
			// see the new data.
			PhoneChangedEvent ClientEvent = new PhoneChangedEvent();
			ClientEvent.PhoneID = ePhone.PhoneId;
			ClientEventsService.SendEvent("ContactInfoChangedEventID", ClientEvent);
		}

		private void DeletePhoneNumber(AbstractUserContext userContext, string id)
		{
			// If the id matches nothing, ePhone is null and DeletePhone throws
			// ArgumentNullException before any event is sent.
			Phone ePhone = PhoneService.Instance.GetByID(userContext, id);
			PhoneService.Instance.DeletePhone(userContext, ePhone);
			PhoneChangedEvent ClientEvent = new PhoneChangedEvent();
			ClientEvent.PhoneID = ePhone.PhoneId;
			ClientEventsService.SendEvent("ContactInfoChangedEventID", ClientEvent);
		}

		private void SetHighestContactPriority()
		{
			// Only a true value assigns a priority. PhoneService.GetPrimaryPhoneForOwner picks,
			// among phones with a ContactPriorityID, the one with the lowest ContactPriorityOrder.
			if (IsPrimary)
				this.ContactPriorityID = ContactPriorityService.Instance.GetHighestContactPriorityID(new SystemUserContext());
		}

		/// <summary>
		/// Gets the entity type
		/// </summary>
		[DataMember]
		[PropertyHidden]
		public override ContactInfoType ContactInfoType
		{
			get
			{
				// Always Phone. The empty setter discards assignments such as the one in
				// PhoneService.AddPhone.
				return ContactInfoType.Phone;
			}
			set { }
		}

		public ValidationIssue[] GetValidationIssues()
		{
			var issues = new List<ValidationIssue>();

			// A null or empty number produces no issue from this method.
			if (!string.IsNullOrEmpty(PhoneNumber))
			{
				// Keeps only the digits. For example, "(555) 123-4567" becomes "5551234567", which
				// has 10 digits and raises no issue.
				string numberString = new string(PhoneNumber.Where(c => c.IsDigit()).ToArray());
				if (string.IsNullOrEmpty(numberString))
				{
					// Text with no digits at all, such as "n/a", is fatal.
					issues.Add(new ValidationIssue(this, "Phone number is invalid.", string.Empty, BreakLevel.Fatal, "PhoneNumber"));
				} 
				else if (numberString.Length > 14 || numberString.Length < 7)
				{
					// Fewer than 7 or more than 14 digits is only a warning. For example, "+1 555"
					// yields "1555" (4 digits), and the message shows that digit string.
					issues.Add(new ValidationIssue(this, "Phone number might be invalid. It will be used as " + numberString, string.Empty, BreakLevel.Warning, "PhoneNumber"));
				}
			}

			return issues.ToArray();
		}
	}
}
