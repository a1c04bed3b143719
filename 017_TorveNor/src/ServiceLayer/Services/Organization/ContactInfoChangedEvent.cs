/*
 * Serializable event messages for contact changes. Each concrete type carries the ID of the
 * changed address, phone, email address, instant messenger address or other contact.
 * ContactDetailAutoAddedEvent carries no data. The abstract base implements both IPlatformEvent
 * and ILocalPlatformEvent.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
	[DataContract]
	public abstract class ContactInfoChangedEvent : IPlatformEvent, ILocalPlatformEvent
	{
		/// <summary>
		/// Declared on the base class, so every subtype shares this one constant.
		/// </summary>
		public const string CONTACT_INFO_CHANGED_EVENT_ID = "ContactInfoChangedEventID";
	}

	[DataContract]
	public class AddressChangedEvent : ContactInfoChangedEvent
	{
		[DataMember]
		public string AddressID
		{
			get;
			set;
		}
	}

	[DataContract]
	public class PhoneChangedEvent : ContactInfoChangedEvent
	{
		[DataMember]
		public string PhoneID
		{
			get;
			set;
		}
	}

	[DataContract]
	public class EmailAddressChangedEvent : ContactInfoChangedEvent
	{
		[DataMember]
		public string EmailAddressID
		{
			get;
			set;
		}
	}

	[DataContract]
	public class InstantMessengerChangedEvent : ContactInfoChangedEvent
	{
		[DataMember]
		public string InstantMessengerID
		{
			get;
			set;
		}
	}


	[DataContract]
	public class OtherContactChangedEvent : ContactInfoChangedEvent
	{
		[DataMember]
		public string OtherContactID
		{
			get;
			set;
		}
	}

	[DataContract]
	public class ContactDetailAutoAddedEvent : ContactInfoChangedEvent
	{
	}
}
