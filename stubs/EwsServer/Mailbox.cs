// Stand-in server: the mailbox's items and settings, and the EWS operations over them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace EwsServer
{
	/// <summary>
	/// Items are kept as their EWS elements (t:CalendarItem, t:Contact) with the folder they were
	/// saved in; each save gives a new change key. Names resolve against the contacts' display,
	/// given and surnames and e-mail addresses.
	/// </summary>
	public class Mailbox
	{
		public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		public static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";
		public static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";

		private readonly Dictionary<string, XElement> items = new Dictionary<string, XElement>();
		private readonly Dictionary<string, string> folders = new Dictionary<string, string>();
		private readonly Dictionary<string, XElement> oofSettings = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);

		public XElement Handle(XElement operation)
		{
			switch (operation.Name.LocalName)
			{
				// GetFolder always succeeds with no Folders element in the message. Exchange
				// returns the requested folders.
				case "GetFolder": return Response("GetFolder", Success("GetFolder"));
				case "CreateItem": return CreateItem(operation);
				case "GetItem": return GetItem(operation);
				case "FindItem": return FindItem(operation);
				case "UpdateItem": return UpdateItem(operation);
				case "DeleteItem": return DeleteItem(operation);
				case "ResolveNames": return ResolveNames(operation);
				case "GetUserOofSettingsRequest": return GetOof(operation);
				case "SetUserOofSettingsRequest": return SetOof(operation);
				default: return Response(operation.Name.LocalName, Error(operation.Name.LocalName, "ErrorInvalidOperation", "The operation is not served."));
			}
		}

		private static XElement Response(string operation, params XElement[] messages)
		{
			return new XElement(M + operation + "Response", new XElement(M + "ResponseMessages", messages));
		}

		private static XElement Success(string operation, params object[] content)
		{
			return new XElement(M + operation + "ResponseMessage", new XAttribute("ResponseClass", "Success"), new XElement(M + "ResponseCode", "NoError"), content);
		}

		private static XElement Error(string operation, string code, string text)
		{
			return new XElement(M + operation + "ResponseMessage", new XAttribute("ResponseClass", "Error"),
				new XElement(M + "MessageText", text), new XElement(M + "ResponseCode", code));
		}

		private static string Folder(XElement parent)
		{
			return (string)parent.Descendants(T + "DistinguishedFolderId").Select(f => f.Attribute("Id")).FirstOrDefault() ?? "inbox";
		}

		private static void NewChangeKey(XElement item)
		{
			item.Element(T + "ItemId").SetAttributeValue("ChangeKey", Guid.NewGuid().ToString("N"));
		}

		private XElement CreateItem(XElement operation)
		{
			string folder = Folder(operation.Element(M + "SavedItemFolderId"));
			List<XElement> created = new List<XElement>();
			foreach (XElement item in operation.Element(M + "Items").Elements())
			{
				XElement stored = new XElement(item);
				string id = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
				stored.AddFirst(new XElement(T + "ItemId", new XAttribute("Id", id)));
				NewChangeKey(stored);
				items[id] = stored;
				folders[id] = folder;
				created.Add(Success("CreateItem", new XElement(M + "Items", new XElement(T + item.Name.LocalName, new XElement(stored.Element(T + "ItemId"))))));
			}
			return Response("CreateItem", created.ToArray());
		}

		private XElement GetItem(XElement operation)
		{
			return Response("GetItem", operation.Element(M + "ItemIds").Elements(T + "ItemId").Select(id =>
				items.TryGetValue((string)id.Attribute("Id"), out XElement item)
					? Success("GetItem", new XElement(M + "Items", new XElement(item)))
					: Error("GetItem", "ErrorItemNotFound", "The specified object was not found in the store.")).ToArray());
		}

		/// <summary>
		/// A calendar view gives the folder's items that overlap its window; a paged view gives the
		/// items whose text holds the query string, from its offset.
		/// </summary>
		private XElement FindItem(XElement operation)
		{
			string folder = Folder(operation.Element(M + "ParentFolderIds"));
			IEnumerable<XElement> found = items.Where(i => folders[i.Key] == folder).Select(i => i.Value);
			XElement calendarView = operation.Element(M + "CalendarView");
			XElement pageView = operation.Element(M + "IndexedPageItemView");
			int max = int.MaxValue;
			if (calendarView != null)
			{
				DateTime start = Date((string)calendarView.Attribute("StartDate"));
				DateTime end = Date((string)calendarView.Attribute("EndDate"));
				// Recurring items are not expanded into occurrences; each stored item is matched
				// by its own Start and End only. Exchange's calendar view returns the occurrences
				// of a series.
				found = found.Where(i => Date((string)i.Element(T + "Start")) < end && Date((string)i.Element(T + "End")) > start)
					.OrderBy(i => Date((string)i.Element(T + "Start")));
				max = (int?)calendarView.Attribute("MaxEntriesReturned") ?? max;
			}
			else if (pageView != null)
			{
				string query = (string)operation.Element(M + "QueryString");
				// The query string is matched as plain text against all of an item's element text.
				// Exchange reads QueryString as an AQS search.
				if (!string.IsNullOrEmpty(query))
					found = found.Where(i => i.Value.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0);
				found = found.Skip((int?)pageView.Attribute("Offset") ?? 0);
				max = (int?)pageView.Attribute("MaxEntriesReturned") ?? max;
			}
			List<XElement> page = found.Take(max).ToList();
			// TotalItemsInView is the size of this page, and IncludesLastItemInRange is always
			// true. Exchange gives the count of all matching items and whether this page reaches
			// the last one.
			return Response("FindItem", Success("FindItem", new XElement(M + "RootFolder",
				new XAttribute("TotalItemsInView", page.Count), new XAttribute("IncludesLastItemInRange", "true"),
				new XElement(T + "Items", page.Select(i => new XElement(i))))));
		}

		/// <summary>
		/// Sets or deletes the fields each change names (a field's value is the element inside the
		/// change's item element; an e-mail entry replaces the entry of its key).
		/// </summary>
		private XElement UpdateItem(XElement operation)
		{
			List<XElement> messages = new List<XElement>();
			foreach (XElement change in operation.Descendants(T + "ItemChange"))
			{
				if (!items.TryGetValue((string)change.Element(T + "ItemId").Attribute("Id"), out XElement item))
				{
					messages.Add(Error("UpdateItem", "ErrorItemNotFound", "The specified object was not found in the store."));
					continue;
				}
				foreach (XElement update in change.Element(T + "Updates").Elements())
				{
					XElement field = update.Elements().First();
					string uri = (string)field.Attribute("FieldURI");
					string name = uri.Substring(uri.IndexOf(':') + 1);
					if (name == "EmailAddress")
						name = "EmailAddresses";
					XElement value = update.Name.LocalName == "SetItemField" ? update.Elements().Skip(1).First().Elements().First() : null;
					if (field.Name.LocalName == "IndexedFieldURI")
					{
						XElement addresses = item.Element(T + "EmailAddresses") ?? new XElement(T + "EmailAddresses");
						if (addresses.Parent == null) item.Add(addresses);
						addresses.Elements(T + "Entry").Where(e => (string)e.Attribute("Key") == (string)field.Attribute("FieldIndex")).Remove();
						if (value != null) addresses.Add(value.Elements());
						continue;
					}
					item.Elements(T + name).Remove();
					if (value != null) item.Add(new XElement(value));
				}
				// The change key a request sends is never compared, so no update is rejected as
				// out of date. Exchange rejects a stale change key under the NeverOverwrite
				// conflict resolution.
				NewChangeKey(item);
				messages.Add(Success("UpdateItem", new XElement(M + "Items", new XElement(item.Name, new XElement(item.Element(T + "ItemId"))))));
			}
			return Response("UpdateItem", messages.ToArray());
		}

		private XElement DeleteItem(XElement operation)
		{
			// DeleteType is ignored and the item is always removed for good. Exchange moves the
			// item to Deleted Items when MoveToDeletedItems is asked.
			return Response("DeleteItem", operation.Element(M + "ItemIds").Elements(T + "ItemId").Select(id =>
				items.Remove((string)id.Attribute("Id")) ? Success("DeleteItem") : Error("DeleteItem", "ErrorItemNotFound", "The specified object was not found in the store.")).ToArray());
		}

		/// <summary>
		/// The contacts whose names or addresses hold the entry; none gives
		/// ErrorNameResolutionNoResults.
		/// </summary>
		private XElement ResolveNames(XElement operation)
		{
			string entry = (string)operation.Element(M + "UnresolvedEntry") ?? string.Empty;
			bool fullContact = (string)operation.Attribute("ReturnFullContactData") == "true";
			List<XElement> resolutions = new List<XElement>();
			// Only stored contacts are searched. Exchange also searches the directory, depending
			// on SearchScope.
			foreach (XElement contact in items.Values.Where(i => i.Name.LocalName == "Contact"))
			{
				string[] names = new[] { "DisplayName", "GivenName", "Surname" }.Select(n => (string)contact.Element(T + n))
					.Concat(contact.Descendants(T + "Entry").Select(e => e.Value)).Where(n => n != null).ToArray();
				if (!names.Any(n => n.IndexOf(entry, StringComparison.OrdinalIgnoreCase) >= 0))
					continue;
				string address = contact.Descendants(T + "Entry").Select(e => e.Value).FirstOrDefault();
				resolutions.Add(new XElement(T + "Resolution",
					new XElement(T + "Mailbox", new XElement(T + "Name", (string)contact.Element(T + "DisplayName")), new XElement(T + "EmailAddress", address),
						new XElement(T + "RoutingType", "SMTP"), new XElement(T + "MailboxType", "Contact")),
					fullContact ? new XElement(contact) : null));
			}
			if (resolutions.Count == 0)
				return Response("ResolveNames", Error("ResolveNames", "ErrorNameResolutionNoResults", "No results were found."));
			// Several matches still give Success here. Exchange answers them with a Warning and
			// ErrorNameResolutionMultipleResults.
			return Response("ResolveNames", Success("ResolveNames", new XElement(M + "ResolutionSet",
				new XAttribute("TotalItemsInView", resolutions.Count), new XAttribute("IncludesLastItemInRange", "true"), resolutions)));
		}

		private XElement GetOof(XElement operation)
		{
			string address = (string)operation.Descendants(T + "Address").FirstOrDefault();
			oofSettings.TryGetValue(address ?? string.Empty, out XElement settings);
			settings = settings == null
				? new XElement(T + "OofSettings", new XElement(T + "OofState", "Disabled"), new XElement(T + "ExternalAudience", "None"),
					new XElement(T + "InternalReply", new XElement(T + "Message", "")), new XElement(T + "ExternalReply", new XElement(T + "Message", "")))
				: new XElement(T + "OofSettings", settings.Elements());
			return new XElement(M + "GetUserOofSettingsResponse",
				new XElement(M + "ResponseMessage", new XAttribute("ResponseClass", "Success"), new XElement(M + "ResponseCode", "NoError")),
				settings, new XElement(M + "AllowExternalOof", "All"));
		}

		private XElement SetOof(XElement operation)
		{
			string address = (string)operation.Descendants(T + "Address").FirstOrDefault();
			oofSettings[address ?? string.Empty] = new XElement(operation.Element(T + "UserOofSettings"));
			return new XElement(M + "SetUserOofSettingsResponse",
				new XElement(M + "ResponseMessage", new XAttribute("ResponseClass", "Success"), new XElement(M + "ResponseCode", "NoError")));
		}

		private static DateTime Date(string value)
		{
			return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		}
	}
}
