// Stand-in for Microsoft.Exchange.WebServices (not served): the small value types of the EWS Managed API
// that the Exchange module uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
	public class ItemId
	{
		public ItemId(string uniqueId)
		{
			UniqueId = uniqueId;
		}

		public string UniqueId { get; private set; }

		public string ChangeKey { get; internal set; }

		internal XElement ToXml(XName name)
		{
			XElement id = new XElement(name, new XAttribute("Id", UniqueId));
			if (!string.IsNullOrEmpty(ChangeKey))
			{
				id.Add(new XAttribute("ChangeKey", ChangeKey));
			}
			return id;
		}

		internal static ItemId FromXml(XElement element)
		{
			return element == null ? null : new ItemId((string)element.Attribute("Id")) { ChangeKey = (string)element.Attribute("ChangeKey") };
		}

		public override string ToString()
		{
			return UniqueId;
		}
	}

	public class FolderId
	{
		public FolderId(WellKnownFolderName folderName)
		{
			FolderName = folderName;
		}

		public FolderId(string uniqueId)
		{
			UniqueId = uniqueId;
		}

		public WellKnownFolderName? FolderName { get; private set; }

		public string UniqueId { get; private set; }

		internal XElement ToXml()
		{
			return FolderName.HasValue ? Distinguished(FolderName.Value) : new XElement(ExchangeService.T + "FolderId", new XAttribute("Id", UniqueId));
		}

		internal static XElement Distinguished(WellKnownFolderName name)
		{
			string id = name.ToString();
			return new XElement(ExchangeService.T + "DistinguishedFolderId", new XAttribute("Id", char.ToLowerInvariant(id[0]) + id.Substring(1)));
		}
	}

	/// <summary>
	/// An item's body; it reads and sets as text.
	/// </summary>
	public class MessageBody
	{
		public MessageBody(string text) : this(text, "HTML")
		{
		}

		internal MessageBody(string text, string bodyType)
		{
			Text = text;
			BodyType = bodyType;
		}

		public string Text { get; set; }

		/// <summary>
		/// BodyType is an internal string in this stub, which the public constructor sets to
		/// "HTML"; the EWS Managed API exposes it as a public property typed with its BodyType
		/// enum.
		/// </summary>
		internal string BodyType { get; set; }

		public static implicit operator MessageBody(string text)
		{
			return new MessageBody(text);
		}

		public static implicit operator string(MessageBody body)
		{
			return body == null ? null : body.Text;
		}

		public override string ToString()
		{
			return Text;
		}
	}

	public class EmailAddress
	{
		public EmailAddress()
		{
		}

		public EmailAddress(string smtpAddress)
		{
			Address = smtpAddress;
		}

		public EmailAddress(string name, string smtpAddress)
		{
			Name = name;
			Address = smtpAddress;
		}

		public string Name { get; set; }

		public string Address { get; set; }

		public override string ToString()
		{
			return string.IsNullOrEmpty(Name) ? Address : Name + " <" + Address + ">";
		}
	}

	public class Attendee : EmailAddress
	{
		public Attendee(string smtpAddress) : base(smtpAddress)
		{
		}

		public Attendee(string name, string smtpAddress) : base(name, smtpAddress)
		{
		}
	}

	public class AttendeeCollection : IEnumerable<Attendee>
	{
		private readonly List<Attendee> attendees = new List<Attendee>();

		public int Count
		{
			get { return attendees.Count; }
		}

		public Attendee Add(string smtpAddress)
		{
			Attendee attendee = new Attendee(smtpAddress);
			attendees.Add(attendee);
			return attendee;
		}

		internal void Add(Attendee attendee)
		{
			attendees.Add(attendee);
		}

		public void Clear()
		{
			attendees.Clear();
		}

		public IEnumerator<Attendee> GetEnumerator()
		{
			return attendees.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class EmailAddressDictionary
	{
		private readonly Dictionary<EmailAddressKey, EmailAddress> entries = new Dictionary<EmailAddressKey, EmailAddress>();

		public EmailAddress this[EmailAddressKey key]
		{
			get { return entries[key]; }
			set { entries[key] = value; }
		}

		public bool Contains(EmailAddressKey key)
		{
			return entries.ContainsKey(key);
		}

		internal IEnumerable<KeyValuePair<EmailAddressKey, EmailAddress>> Entries
		{
			get { return entries; }
		}
	}

	public class TimeWindow
	{
		public TimeWindow(DateTime startTime, DateTime endTime)
		{
			StartTime = startTime;
			EndTime = endTime;
		}

		public DateTime StartTime { get; set; }

		public DateTime EndTime { get; set; }
	}

	public class OofReply
	{
		public OofReply()
		{
		}

		public OofReply(string message)
		{
			Message = message;
		}

		public string Message { get; set; }

		public static implicit operator OofReply(string message)
		{
			return new OofReply(message);
		}

		public override string ToString()
		{
			return Message;
		}
	}

	public class OofSettings
	{
		public OofState State { get; set; }

		public OofExternalAudience ExternalAudience { get; set; }

		public TimeWindow Duration { get; set; }

		public OofReply InternalReply { get; set; }

		public OofReply ExternalReply { get; set; }
	}

	public class AttendeeInfo
	{
		public AttendeeInfo()
		{
		}

		public AttendeeInfo(string smtpAddress)
		{
			SmtpAddress = smtpAddress;
		}

		public string SmtpAddress { get; set; }
	}

	public class CalendarEvent
	{
		internal CalendarEvent(DateTime startTime, DateTime endTime, string freeBusyStatus)
		{
			StartTime = startTime;
			EndTime = endTime;
			FreeBusyStatus = freeBusyStatus;
		}

		public DateTime StartTime { get; private set; }

		public DateTime EndTime { get; private set; }

		public string FreeBusyStatus { get; private set; }
	}

	public class AttendeeAvailability
	{
		public List<CalendarEvent> CalendarEvents { get; } = new List<CalendarEvent>();
	}

	public class GetUserAvailabilityResults
	{
		public List<AttendeeAvailability> AttendeesAvailability { get; } = new List<AttendeeAvailability>();
	}

	public class NameResolution
	{
		internal NameResolution(EmailAddress mailbox, Contact contact)
		{
			Mailbox = mailbox;
			Contact = contact;
		}

		public EmailAddress Mailbox { get; private set; }

		public Contact Contact { get; private set; }
	}

	public class NameResolutionCollection : IEnumerable<NameResolution>
	{
		private readonly List<NameResolution> resolutions = new List<NameResolution>();

		public int Count
		{
			get { return resolutions.Count; }
		}

		public NameResolution this[int index]
		{
			get { return resolutions[index]; }
		}

		internal void Add(NameResolution resolution)
		{
			resolutions.Add(resolution);
		}

		public IEnumerator<NameResolution> GetEnumerator()
		{
			return resolutions.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class FindItemsResults<T> : IEnumerable<T> where T : Item
	{
		private readonly List<T> items;

		internal FindItemsResults(IEnumerable<T> items)
		{
			this.items = items.ToList();
		}

		/// <summary>
		/// TotalCount is only the number of items held in this stub, while in the EWS Managed API
		/// it is the server's total of matching items, which can be larger than one page.
		/// </summary>
		public int TotalCount
		{
			get { return items.Count; }
		}

		public IList<T> Items
		{
			get { return items; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// A property of an item, by its EWS field URI.
	/// </summary>
	public class PropertyDefinition
	{
		internal PropertyDefinition(string fieldUri)
		{
			FieldUri = fieldUri;
		}

		internal string FieldUri { get; private set; }
	}

	public static class ItemSchema
	{
		public static readonly PropertyDefinition Subject = new PropertyDefinition("item:Subject");
		public static readonly PropertyDefinition Body = new PropertyDefinition("item:Body");
		public static readonly PropertyDefinition HasAttachments = new PropertyDefinition("item:HasAttachments");
	}

	public static class AppointmentSchema
	{
		public static readonly PropertyDefinition Start = new PropertyDefinition("calendar:Start");
		public static readonly PropertyDefinition End = new PropertyDefinition("calendar:End");
		public static readonly PropertyDefinition Location = new PropertyDefinition("calendar:Location");
	}

	/// <summary>
	/// The properties to load: none given means the item id only.
	/// </summary>
	public class PropertySet
	{
		public PropertySet(params PropertyDefinition[] additionalProperties)
		{
			Properties = additionalProperties ?? new PropertyDefinition[0];
		}

		internal PropertyDefinition[] Properties { get; private set; }

		internal XElement ToShape()
		{
			XElement shape = new XElement(ExchangeService.M + "ItemShape", new XElement(ExchangeService.T + "BaseShape", "IdOnly"));
			if (Properties.Length > 0)
			{
				shape.Add(new XElement(ExchangeService.T + "AdditionalProperties", Properties.Select(p => new XElement(ExchangeService.T + "FieldURI", new XAttribute("FieldURI", p.FieldUri)))));
			}
			return shape;
		}
	}

	public class ItemView
	{
		public ItemView(int pageSize) : this(pageSize, 0)
		{
		}

		public ItemView(int pageSize, int offset)
		{
			PageSize = pageSize;
			Offset = offset;
		}

		public int PageSize { get; set; }

		public int Offset { get; set; }
	}

	public class CalendarView
	{
		public CalendarView(DateTime startDate, DateTime endDate) : this(startDate, endDate, 0)
		{
		}

		public CalendarView(DateTime startDate, DateTime endDate, int maxItemsReturned)
		{
			StartDate = startDate;
			EndDate = endDate;
			MaxItemsReturned = maxItemsReturned;
			PropertySet = new PropertySet();
		}

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }

		/// <summary>
		/// 0: no limit.
		/// </summary>
		public int MaxItemsReturned { get; set; }

		public PropertySet PropertySet { get; set; }
	}
}
