// Stand-in for Microsoft.Exchange.WebServices (not served): items of a mailbox (appointments and
// contacts) that are loaded (GetItem), created (CreateItem), changed (UpdateItem, with the attachment
// calls) and deleted (DeleteItem); the element order of the EWS schema is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
	public class Item
	{
		private static readonly XNamespace T = ExchangeService.T;
		private static readonly XNamespace M = ExchangeService.M;

		internal Item(ExchangeService service)
		{
			Service = service;
			Attachments = new AttachmentCollection(this);
		}

		public ExchangeService Service { get; private set; }

		public ItemId Id { get; internal set; }

		public string Subject { get; set; }

		public MessageBody Body { get; set; }

		public bool HasAttachments { get; internal set; }

		public AttachmentCollection Attachments { get; private set; }

		internal virtual string ElementName
		{
			get { return "Item"; }
		}

		/// <summary>
		/// The item of an EWS item element, as the right type.
		/// </summary>
		internal static Item FromXml(ExchangeService service, XElement element)
		{
			Item item = element.Name.LocalName == "CalendarItem" ? new Appointment(service)
				: element.Name.LocalName == "Contact" ? (Item)new Contact(service) : new Item(service);
			item.Load(element);
			return item;
		}

		internal virtual void Load(XElement element)
		{
			Id = ItemId.FromXml(element.Element(T + "ItemId"));
			Subject = (string)element.Element(T + "Subject");
			XElement body = element.Element(T + "Body");
			Body = body == null ? null : new MessageBody(body.Value, (string)body.Attribute("BodyType") ?? "Text");
			HasAttachments = (bool?)element.Element(T + "HasAttachments") ?? false;
			Attachments.Load(element.Element(T + "Attachments"));
		}

		/// <summary>
		/// The item's own fields in schema order, for creating it.
		/// </summary>
		internal virtual IEnumerable<XElement> CreateFields()
		{
			if (Subject != null)
			{
				yield return new XElement(T + "Subject", Subject);
			}
			if (Body != null)
			{
				yield return new XElement(T + "Body", new XAttribute("BodyType", Body.BodyType ?? "HTML"), Body.Text ?? string.Empty);
			}
		}

		/// <summary>
		/// The changes of the item's fields: (field URI or indexed field, new value element or null
		/// to delete the field).
		/// </summary>
		internal virtual IEnumerable<KeyValuePair<XElement, XElement>> UpdateFields()
		{
			// Every field is sent on each save, with a null field sent as a deletion. The library
			// instead tracks changes and sends only the properties altered since the item was
			// loaded or created.
			yield return Change("item:Subject", Subject == null ? null : new XElement(T + "Subject", Subject));
			yield return Change("item:Body", Body == null ? null : new XElement(T + "Body", new XAttribute("BodyType", Body.BodyType ?? "HTML"), Body.Text ?? string.Empty));
		}

		internal static KeyValuePair<XElement, XElement> Change(string fieldUri, XElement value)
		{
			return new KeyValuePair<XElement, XElement>(new XElement(T + "FieldURI", new XAttribute("FieldURI", fieldUri)), value);
		}

		internal static Item BindItem(ExchangeService service, ItemId id)
		{
			XElement response = service.Call(new XElement(M + "GetItem",
				new XElement(M + "ItemShape", new XElement(T + "BaseShape", "AllProperties")),
				new XElement(M + "ItemIds", id.ToXml(T + "ItemId"))));
			XElement items = response.Descendants(M + "Items").FirstOrDefault();
			XElement element = items == null ? null : items.Elements().FirstOrDefault();
			return element == null ? null : FromXml(service, element);
		}

		internal void Create(WellKnownFolderName folder, string sendInvitations)
		{
			XElement create = new XElement(M + "CreateItem");
			if (sendInvitations != null)
			{
				create.Add(new XAttribute("SendMeetingInvitations", sendInvitations));
			}
			create.Add(new XElement(M + "SavedItemFolderId", FolderId.Distinguished(folder)),
				new XElement(M + "Items", new XElement(T + ElementName, CreateFields())));
			XElement response = Service.Call(create);
			Id = ItemId.FromXml(response.Descendants(T + "ItemId").First());
		}

		internal void SaveChanges(string conflictResolution, string sendInvitations)
		{
			XElement updates = new XElement(T + "Updates");
			foreach (KeyValuePair<XElement, XElement> change in UpdateFields())
			{
				if (change.Value == null)
				{
					updates.Add(new XElement(T + "DeleteItemField", change.Key));
				}
				else
				{
					updates.Add(new XElement(T + "SetItemField", change.Key, new XElement(T + ElementName, change.Value)));
				}
			}
			XElement update = new XElement(M + "UpdateItem", new XAttribute("ConflictResolution", conflictResolution));
			if (sendInvitations != null)
			{
				update.Add(new XAttribute("SendMeetingInvitationsOrCancellations", sendInvitations));
			}
			update.Add(new XElement(M + "ItemChanges", new XElement(T + "ItemChange", Id.ToXml(T + "ItemId"), updates)));
			XElement response = Service.Call(update);
			XElement newId = response.Descendants(T + "ItemId").FirstOrDefault();
			if (newId != null)
			{
				Id = ItemId.FromXml(newId);
			}
		}

		internal void Remove(DeleteMode deleteMode, string sendCancellations)
		{
			XElement delete = new XElement(M + "DeleteItem", new XAttribute("DeleteType", deleteMode.ToString()));
			if (sendCancellations != null)
			{
				delete.Add(new XAttribute("SendMeetingCancellations", sendCancellations));
			}
			delete.Add(new XElement(M + "ItemIds", Id.ToXml(T + "ItemId")));
			Service.Call(delete);
		}

		/// <summary>
		/// Sends the attachments removed and added since the item was loaded or saved.
		/// </summary>
		internal void SaveAttachments()
		{
			Attachments.Save();
		}
	}

	public class Appointment : Item
	{
		private static readonly XNamespace T = ExchangeService.T;

		public Appointment(ExchangeService service) : base(service)
		{
			RequiredAttendees = new AttendeeCollection();
			OptionalAttendees = new AttendeeCollection();
		}

		public DateTime Start { get; set; }

		public DateTime End { get; set; }

		public string Location { get; set; }

		public AttendeeCollection RequiredAttendees { get; private set; }

		public AttendeeCollection OptionalAttendees { get; private set; }

		internal override string ElementName
		{
			get { return "CalendarItem"; }
		}

		public static Appointment Bind(ExchangeService service, ItemId id)
		{
			// An item of another type comes back as null here, while the library's Bind throws
			// when the item the server returns is not an appointment.
			return BindItem(service, id) as Appointment;
		}

		/// <summary>
		/// Creates the appointment in the calendar; attachments are added after, and the invitations
		/// are sent once the attachments are on it.
		/// </summary>
		public void Save(SendInvitationsMode sendInvitationsMode)
		{
			if (Attachments.HasChanges)
			{
				Create(WellKnownFolderName.Calendar, SendInvitationsMode.SendToNone.ToString());
				SaveAttachments();
				Id = Bind(Service, new ItemId(Id.UniqueId)).Id;
				if (sendInvitationsMode != SendInvitationsMode.SendToNone)
				{
					SaveChanges(ConflictResolutionMode.AutoResolve.ToString(), sendInvitationsMode.ToString());
				}
			}
			else
			{
				Create(WellKnownFolderName.Calendar, sendInvitationsMode.ToString());
			}
		}

		/// <summary>
		/// Saves the changed fields and attachments; attendees are told (SendToAllAndSaveCopy).
		/// </summary>
		public void Update(ConflictResolutionMode conflictResolutionMode)
		{
			if (Attachments.HasChanges)
			{
				SaveAttachments();
				Id = Bind(Service, new ItemId(Id.UniqueId)).Id;
			}
			SaveChanges(conflictResolutionMode.ToString(), SendInvitationsMode.SendToAllAndSaveCopy.ToString());
		}

		/// <summary>
		/// Deletes the appointment; attendees are sent the cancellation.
		/// </summary>
		public void Delete(DeleteMode deleteMode)
		{
			Remove(deleteMode, SendInvitationsMode.SendToAllAndSaveCopy.ToString());
		}

		internal override void Load(XElement element)
		{
			base.Load(element);
			Start = ExchangeService.ParseDate((string)element.Element(T + "Start"));
			End = ExchangeService.ParseDate((string)element.Element(T + "End"));
			Location = (string)element.Element(T + "Location");
			LoadAttendees(RequiredAttendees, element.Element(T + "RequiredAttendees"));
			LoadAttendees(OptionalAttendees, element.Element(T + "OptionalAttendees"));
		}

		internal override IEnumerable<XElement> CreateFields()
		{
			foreach (XElement field in base.CreateFields())
			{
				yield return field;
			}
			yield return new XElement(T + "Start", ExchangeService.Utc(Start));
			yield return new XElement(T + "End", ExchangeService.Utc(End));
			if (Location != null)
			{
				yield return new XElement(T + "Location", Location);
			}
			if (RequiredAttendees.Count > 0)
			{
				yield return AttendeesXml("RequiredAttendees", RequiredAttendees);
			}
			if (OptionalAttendees.Count > 0)
			{
				yield return AttendeesXml("OptionalAttendees", OptionalAttendees);
			}
		}

		internal override IEnumerable<KeyValuePair<XElement, XElement>> UpdateFields()
		{
			foreach (KeyValuePair<XElement, XElement> change in base.UpdateFields())
			{
				yield return change;
			}
			// Start and End are sent on every update even when they are unchanged, so a save
			// always rewrites the appointment's times.
			yield return Change("calendar:Start", new XElement(T + "Start", ExchangeService.Utc(Start)));
			yield return Change("calendar:End", new XElement(T + "End", ExchangeService.Utc(End)));
			yield return Change("calendar:Location", Location == null ? null : new XElement(T + "Location", Location));
			yield return Change("calendar:RequiredAttendees", RequiredAttendees.Count == 0 ? null : AttendeesXml("RequiredAttendees", RequiredAttendees));
			yield return Change("calendar:OptionalAttendees", OptionalAttendees.Count == 0 ? null : AttendeesXml("OptionalAttendees", OptionalAttendees));
		}

		private static XElement AttendeesXml(string name, AttendeeCollection attendees)
		{
			return new XElement(T + name, attendees.Select(a => new XElement(T + "Attendee",
				new XElement(T + "Mailbox", a.Name == null ? null : new XElement(T + "Name", a.Name), new XElement(T + "EmailAddress", a.Address)))));
		}

		private static void LoadAttendees(AttendeeCollection attendees, XElement list)
		{
			attendees.Clear();
			if (list == null)
			{
				return;
			}
			foreach (XElement mailbox in list.Elements(T + "Attendee").Select(a => a.Element(T + "Mailbox")).Where(m => m != null))
			{
				attendees.Add(new Attendee((string)mailbox.Element(T + "Name"), (string)mailbox.Element(T + "EmailAddress")));
			}
		}
	}

	public class Contact : Item
	{
		private static readonly XNamespace T = ExchangeService.T;

		public Contact(ExchangeService service) : base(service)
		{
			EmailAddresses = new EmailAddressDictionary();
		}

		public string DisplayName { get; set; }

		public string GivenName { get; set; }

		public string Surname { get; set; }

		public EmailAddressDictionary EmailAddresses { get; private set; }

		internal override string ElementName
		{
			get { return "Contact"; }
		}

		public static Contact Bind(ExchangeService service, ItemId id)
		{
			// An item of another type comes back as null here, while the library's Bind throws
			// when the item the server returns is not a contact.
			return BindItem(service, id) as Contact;
		}

		/// <summary>
		/// Creates the contact in the Contacts folder.
		/// </summary>
		public void Save()
		{
			Create(WellKnownFolderName.Contacts, null);
			if (Attachments.HasChanges)
			{
				SaveAttachments();
			}
		}

		public void Update(ConflictResolutionMode conflictResolutionMode)
		{
			if (Attachments.HasChanges)
			{
				SaveAttachments();
				Id = Bind(Service, new ItemId(Id.UniqueId)).Id;
			}
			SaveChanges(conflictResolutionMode.ToString(), null);
		}

		public void Delete(DeleteMode deleteMode)
		{
			Remove(deleteMode, null);
		}

		internal override void Load(XElement element)
		{
			base.Load(element);
			DisplayName = (string)element.Element(T + "DisplayName");
			GivenName = (string)element.Element(T + "GivenName");
			Surname = (string)element.Element(T + "Surname");
			XElement addresses = element.Element(T + "EmailAddresses");
			if (addresses != null)
			{
				foreach (XElement entry in addresses.Elements(T + "Entry"))
				{
					EmailAddressKey key;
					if (Enum.TryParse((string)entry.Attribute("Key"), out key))
					{
						EmailAddresses[key] = new EmailAddress((string)entry.Attribute("Name"), entry.Value);
					}
				}
			}
		}

		internal override IEnumerable<XElement> CreateFields()
		{
			foreach (XElement field in base.CreateFields())
			{
				yield return field;
			}
			if (DisplayName != null)
			{
				yield return new XElement(T + "DisplayName", DisplayName);
			}
			if (GivenName != null)
			{
				yield return new XElement(T + "GivenName", GivenName);
			}
			if (EmailAddresses.Entries.Any())
			{
				yield return new XElement(T + "EmailAddresses", EmailAddresses.Entries.Select(e => new XElement(T + "Entry", new XAttribute("Key", e.Key.ToString()), e.Value == null ? null : e.Value.Address)));
			}
			if (Surname != null)
			{
				yield return new XElement(T + "Surname", Surname);
			}
		}

		internal override IEnumerable<KeyValuePair<XElement, XElement>> UpdateFields()
		{
			foreach (KeyValuePair<XElement, XElement> change in base.UpdateFields())
			{
				yield return change;
			}
			yield return Change("contacts:DisplayName", DisplayName == null ? null : new XElement(T + "DisplayName", DisplayName));
			yield return Change("contacts:GivenName", GivenName == null ? null : new XElement(T + "GivenName", GivenName));
			yield return Change("contacts:Surname", Surname == null ? null : new XElement(T + "Surname", Surname));
			foreach (KeyValuePair<EmailAddressKey, EmailAddress> entry in EmailAddresses.Entries)
			{
				XElement field = new XElement(T + "IndexedFieldURI", new XAttribute("FieldURI", "contacts:EmailAddress"), new XAttribute("FieldIndex", entry.Key.ToString()));
				XElement value = entry.Value == null || string.IsNullOrEmpty(entry.Value.Address) ? null
					: new XElement(T + "EmailAddresses", new XElement(T + "Entry", new XAttribute("Key", entry.Key.ToString()), entry.Value.Address));
				yield return new KeyValuePair<XElement, XElement>(field, value);
			}
		}
	}

	public class CalendarFolder
	{
		private readonly ExchangeService service;
		private readonly WellKnownFolderName name;

		private CalendarFolder(ExchangeService service, WellKnownFolderName name)
		{
			this.service = service;
			this.name = name;
		}

		/// <summary>
		/// The calendar folder, checked with the server (a missing folder throws).
		/// </summary>
		public static CalendarFolder Bind(ExchangeService service, WellKnownFolderName name, PropertySet propertySet)
		{
			// The property set argument is ignored and the folder keeps no properties, unlike the
			// library, which loads the requested properties into the bound folder.
			service.Call(new XElement(ExchangeService.M + "GetFolder",
				new XElement(ExchangeService.M + "FolderShape", new XElement(ExchangeService.T + "BaseShape", "IdOnly")),
				new XElement(ExchangeService.M + "FolderIds", FolderId.Distinguished(name))));
			return new CalendarFolder(service, name);
		}

		/// <summary>
		/// The appointments of the view's time span (recurrences expanded by the server).
		/// </summary>
		public FindItemsResults<Appointment> FindAppointments(CalendarView view)
		{
			XElement calendarView = new XElement(ExchangeService.M + "CalendarView",
				new XAttribute("StartDate", ExchangeService.Utc(view.StartDate)), new XAttribute("EndDate", ExchangeService.Utc(view.EndDate)));
			if (view.MaxItemsReturned > 0)
			{
				calendarView.Add(new XAttribute("MaxEntriesReturned", view.MaxItemsReturned));
			}
			XElement request = new XElement(ExchangeService.M + "FindItem", new XAttribute("Traversal", "Shallow"),
				(view.PropertySet ?? new PropertySet()).ToShape(),
				calendarView,
				new XElement(ExchangeService.M + "ParentFolderIds", FolderId.Distinguished(name)));
			return new FindItemsResults<Appointment>(service.FindItemElements(request).Select(e => Item.FromXml(service, e)).OfType<Appointment>());
		}
	}
}
