// Stand-in for Microsoft.Exchange.WebServices (not served): the EWS endpoint of a mailbox; every call is
// one SOAP request (RequestServerVersion header, the credentials' authentication) whose error answers
// become ServiceResponseException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
	public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

	public class ExchangeService
	{
		internal static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		internal static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";
		internal static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";

		public ExchangeService(ExchangeVersion requestedServerVersion)
		{
			RequestedServerVersion = requestedServerVersion;
			Timeout = 100000;
		}

		public ExchangeVersion RequestedServerVersion { get; private set; }

		public ExchangeCredentials Credentials { get; set; }

		public Uri Url { get; set; }

		/// <summary>
		/// Milliseconds a request may take.
		/// </summary>
		public int Timeout { get; set; }

		/// <summary>
		/// Finds the EWS URL of the mailbox with the autodiscover service of its domain.
		/// </summary>
		public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrlCallback)
		{
			Url = new Microsoft.Exchange.WebServices.Autodiscover.AutodiscoverService(this).GetEwsUrl(emailAddress, validateRedirectionUrlCallback);
		}

		public GetUserAvailabilityResults GetUserAvailability(IEnumerable<AttendeeInfo> attendees, TimeWindow timeWindow, AvailabilityData requestedData)
		{
			// The request always names UTC with no daylight rule as its time zone, where the
			// library sends the service's time zone, the local one by default.
			XElement zone = new XElement(T + "Bias", 0);
			Func<string, XElement> transition = name => new XElement(T + name, new XElement(T + "Bias", 0), new XElement(T + "Time", "00:00:00"),
				new XElement(T + "DayOrder", 0), new XElement(T + "Month", 0), new XElement(T + "DayOfWeek", "Sunday"));
			// Every attendee is sent as Required, where the library sends each attendee's own
			// type. Asking for Suggestions sends no free/busy view and no suggestion options, so
			// no suggestions come back, unlike the library.
			XElement request = new XElement(M + "GetUserAvailabilityRequest",
				new XElement(T + "TimeZone", zone, transition("StandardTime"), transition("DaylightTime")),
				new XElement(M + "MailboxDataArray", attendees.Select(a => new XElement(T + "MailboxData",
					new XElement(T + "Email", new XElement(T + "Address", a.SmtpAddress)),
					new XElement(T + "AttendeeType", "Required")))),
				new XElement(T + "FreeBusyViewOptions",
					new XElement(T + "TimeWindow", new XElement(T + "StartTime", Utc(timeWindow.StartTime)), new XElement(T + "EndTime", Utc(timeWindow.EndTime))),
					new XElement(T + "MergedFreeBusyIntervalInMinutes", 30),
					new XElement(T + "RequestedView", requestedData == AvailabilityData.Suggestions ? "None" : "FreeBusy")));
			XElement response = Call(request);
			GetUserAvailabilityResults results = new GetUserAvailabilityResults();
			foreach (XElement freeBusy in response.Descendants().Where(e => e.Name.LocalName == "FreeBusyResponse"))
			{
				// An error for one attendee throws here for the whole call, where the library
				// records it in that attendee's result and goes on.
				CheckResponseMessage(freeBusy.Elements().FirstOrDefault(e => e.Name.LocalName == "ResponseMessage"));
				AttendeeAvailability availability = new AttendeeAvailability();
				// Only the calendar events are read; the merged free/busy string and the working
				// hours the library also fills stay unset.
				foreach (XElement calendarEvent in freeBusy.Descendants().Where(e => e.Name.LocalName == "CalendarEvent"))
				{
					availability.CalendarEvents.Add(new CalendarEvent(
						ParseDate(Child(calendarEvent, "StartTime")), ParseDate(Child(calendarEvent, "EndTime")), Child(calendarEvent, "BusyType")));
				}
				results.AttendeesAvailability.Add(availability);
			}
			return results;
		}

		public OofSettings GetUserOofSettings(string smtpAddress)
		{
			XElement response = Call(new XElement(M + "GetUserOofSettingsRequest", new XElement(T + "Mailbox", new XElement(T + "Address", smtpAddress))));
			CheckResponseMessage(response.Descendants().FirstOrDefault(e => e.Name.LocalName == "ResponseMessage"));
			XElement settings = response.Descendants().FirstOrDefault(e => e.Name.LocalName == "OofSettings");
			if (settings == null)
			{
				return null;
			}
			XElement duration = settings.Elements().FirstOrDefault(e => e.Name.LocalName == "Duration");
			return new OofSettings
			{
				State = (OofState)Enum.Parse(typeof(OofState), Child(settings, "OofState") ?? "Disabled"),
				ExternalAudience = (OofExternalAudience)Enum.Parse(typeof(OofExternalAudience), Child(settings, "ExternalAudience") ?? "None"),
				Duration = duration == null ? null : new TimeWindow(ParseDate(Child(duration, "StartTime")), ParseDate(Child(duration, "EndTime"))),
				InternalReply = new OofReply(ReplyOf(settings, "InternalReply")),
				ExternalReply = new OofReply(ReplyOf(settings, "ExternalReply"))
			};
		}

		public void SetUserOofSettings(string smtpAddress, OofSettings oofSettings)
		{
			XElement settings = new XElement(T + "UserOofSettings",
				new XElement(T + "OofState", oofSettings.State.ToString()),
				new XElement(T + "ExternalAudience", oofSettings.ExternalAudience.ToString()));
			if (oofSettings.Duration != null)
			{
				settings.Add(new XElement(T + "Duration", new XElement(T + "StartTime", Utc(oofSettings.Duration.StartTime)), new XElement(T + "EndTime", Utc(oofSettings.Duration.EndTime))));
			}
			settings.Add(new XElement(T + "InternalReply", new XElement(T + "Message", oofSettings.InternalReply == null ? string.Empty : oofSettings.InternalReply.Message)));
			settings.Add(new XElement(T + "ExternalReply", new XElement(T + "Message", oofSettings.ExternalReply == null ? string.Empty : oofSettings.ExternalReply.Message)));
			XElement response = Call(new XElement(M + "SetUserOofSettingsRequest", new XElement(T + "Mailbox", new XElement(T + "Address", smtpAddress)), settings));
			CheckResponseMessage(response.Descendants().FirstOrDefault(e => e.Name.LocalName == "ResponseMessage"));
		}

		/// <summary>
		/// The items of the folder that match the query string (Advanced Query Syntax), a page of
		/// them as the view says.
		/// </summary>
		public FindItemsResults<Item> FindItems(WellKnownFolderName parentFolderName, string queryString, ItemView view)
		{
			XElement request = new XElement(M + "FindItem", new XAttribute("Traversal", "Shallow"),
				new XElement(M + "ItemShape", new XElement(T + "BaseShape", "AllProperties")),
				new XElement(M + "IndexedPageItemView", new XAttribute("MaxEntriesReturned", view.PageSize), new XAttribute("Offset", view.Offset), new XAttribute("BasePoint", "Beginning")),
				new XElement(M + "ParentFolderIds", FolderId.Distinguished(parentFolderName)));
			if (!string.IsNullOrEmpty(queryString))
			{
				request.Add(new XElement(M + "QueryString", queryString));
			}
			return new FindItemsResults<Item>(FindItemElements(request).Select(e => Item.FromXml(this, e)));
		}

		public NameResolutionCollection ResolveName(string nameToResolve)
		{
			return ResolveName(nameToResolve, ResolveNameSearchLocation.ContactsThenDirectory, false);
		}

		public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails)
		{
			string scope = searchScope == ResolveNameSearchLocation.DirectoryOnly ? "ActiveDirectory"
				: searchScope == ResolveNameSearchLocation.DirectoryThenContacts ? "ActiveDirectoryContacts"
				: searchScope == ResolveNameSearchLocation.ContactsOnly ? "Contacts" : "ContactsActiveDirectory";
			XElement response = Call(new XElement(M + "ResolveNames",
				new XAttribute("ReturnFullContactData", returnContactDetails ? "true" : "false"),
				new XAttribute("SearchScope", scope),
				new XElement(M + "UnresolvedEntry", nameToResolve)), "ErrorNameResolutionNoResults");
			NameResolutionCollection results = new NameResolutionCollection();
			foreach (XElement resolution in response.Descendants(T + "Resolution"))
			{
				XElement mailbox = resolution.Element(T + "Mailbox");
				XElement contact = resolution.Element(T + "Contact");
				results.Add(new NameResolution(
					mailbox == null ? null : new EmailAddress(Child(mailbox, "Name"), Child(mailbox, "EmailAddress")),
					contact == null ? null : (Contact)Item.FromXml(this, contact)));
			}
			return results;
		}

		public StreamingSubscription SubscribeToStreamingNotifications(IEnumerable<FolderId> folderIds, params EventType[] eventTypes)
		{
			XElement response = Call(new XElement(M + "Subscribe",
				new XElement(M + "StreamingSubscriptionRequest",
					new XElement(T + "FolderIds", folderIds.Select(f => f.ToXml())),
					new XElement(T + "EventTypes", eventTypes.Select(e => new XElement(T + "EventType", e + "Event"))))));
			return new StreamingSubscription(this, (string)response.Descendants(M + "SubscriptionId").First());
		}

		internal IEnumerable<XElement> FindItemElements(XElement findItem)
		{
			XElement response = Call(findItem);
			XElement items = response.Descendants(T + "Items").FirstOrDefault();
			return items == null ? Enumerable.Empty<XElement>() : items.Elements().ToList();
		}

		/// <summary>
		/// Sends one request and returns the body of the answer; a response message of class Error
		/// throws, unless its code is one of the tolerated ones.
		/// </summary>
		internal XElement Call(XElement request, params string[] toleratedErrors)
		{
			using (HttpResponseMessage response = Send(request, HttpCompletionOption.ResponseContentRead))
			{
				string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				XDocument document;
				try
				{
					document = XDocument.Parse(text);
				}
				catch (System.Xml.XmlException)
				{
					throw new ServiceRequestException("The request failed: HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase);
				}
				XElement fault = document.Descendants(Soap + "Fault").FirstOrDefault();
				if (fault != null)
				{
					throw new ServiceRequestException("The request failed: " + (string)fault.Element("faultstring"));
				}
				XElement body = document.Root.Element(Soap + "Body");
				foreach (XElement message in body.Descendants().Where(e => e.Attribute("ResponseClass") != null))
				{
					string code = Child(message, "ResponseCode");
					if ((string)message.Attribute("ResponseClass") == "Error" && !toleratedErrors.Contains(code))
					{
						throw new ServiceResponseException(Child(message, "MessageText") ?? code, code);
					}
				}
				return body;
			}
		}

		internal HttpResponseMessage Send(XElement request, HttpCompletionOption completion, bool longRunning = false)
		{
			if (Url == null)
			{
				throw new ServiceLocalException("The Url property of the ExchangeService must be set.");
			}
			XDocument envelope = new XDocument(new XElement(Soap + "Envelope",
				new XAttribute(XNamespace.Xmlns + "soap", Soap), new XAttribute(XNamespace.Xmlns + "m", M), new XAttribute(XNamespace.Xmlns + "t", T),
				new XElement(Soap + "Header", new XElement(T + "RequestServerVersion", new XAttribute("Version", RequestedServerVersion.ToString()))),
				new XElement(Soap + "Body", request)));
			HttpClient client = longRunning ? CreateClient() : SharedClient();
			if (longRunning)
			{
				client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
			}
			HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, Url)
			{
				Content = new StringContent(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml")
			};
			if (Credentials != null)
			{
				Credentials.PrepareRequest(message);
			}
			HttpResponseMessage response = client.SendAsync(message, completion).GetAwaiter().GetResult();
			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				response.Dispose();
				throw new ServiceRequestException("The request failed: the server refused the credentials (401).");
			}
			return response;
		}

		/// <summary>
		/// One client for the ordinary calls, made again when the credentials or timeout change.
		/// </summary>
		private HttpClient SharedClient()
		{
			lock (clientLock)
			{
				if (sharedClient == null || !ReferenceEquals(sharedClientCredentials, Credentials) || sharedClient.Timeout != TimeSpan.FromMilliseconds(Timeout))
				{
					sharedClient = CreateClient();
					sharedClientCredentials = Credentials;
				}
				return sharedClient;
			}
		}

		private readonly object clientLock = new object();
		private HttpClient sharedClient;
		private ExchangeCredentials sharedClientCredentials;

		internal HttpClient CreateClient(bool allowAutoRedirect = true)
		{
			HttpClientHandler handler = new HttpClientHandler { AllowAutoRedirect = allowAutoRedirect };
			if (Credentials != null)
			{
				Credentials.PrepareHandler(handler);
			}
			return new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(Timeout) };
		}

		internal static string Utc(DateTime value)
		{
			DateTime utc = value.Kind == DateTimeKind.Utc ? value : value.ToUniversalTime();
			return utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}

		internal static DateTime ParseDate(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return DateTime.MinValue;
			}
			return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).ToLocalTime();
		}

		internal static string Child(XElement parent, string localName)
		{
			XElement child = parent == null ? null : parent.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
			return child == null ? null : child.Value;
		}

		private static string ReplyOf(XElement settings, string name)
		{
			XElement reply = settings.Elements().FirstOrDefault(e => e.Name.LocalName == name);
			return Child(reply, "Message");
		}

		private static void CheckResponseMessage(XElement message)
		{
			if (message != null && (string)message.Attribute("ResponseClass") == "Error")
			{
				string code = Child(message, "ResponseCode");
				throw new ServiceResponseException(Child(message, "MessageText") ?? code, code);
			}
		}
	}

	public abstract class ExchangeCredentials
	{
		internal virtual void PrepareHandler(HttpClientHandler handler)
		{
		}

		internal virtual void PrepareRequest(HttpRequestMessage request)
		{
		}
	}

	/// <summary>
	/// User name and password, given to whatever authentication the server asks for (Basic, NTLM,
	/// Negotiate).
	/// </summary>
	public class WebCredentials : ExchangeCredentials
	{
		private readonly NetworkCredential credential;

		public WebCredentials(string username, string password)
		{
			credential = new NetworkCredential(username, password);
		}

		public WebCredentials(string username, string password, string domain)
		{
			credential = new NetworkCredential(username, password, domain);
		}

		internal override void PrepareHandler(HttpClientHandler handler)
		{
			handler.Credentials = credential;
			handler.PreAuthenticate = true;
		}
	}

	/// <summary>
	/// An OAuth access token, sent as a bearer token.
	/// </summary>
	public class OAuthCredentials : ExchangeCredentials
	{
		private readonly string token;

		public OAuthCredentials(string token)
		{
			this.token = token != null && token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? token.Substring(7) : token;
		}

		internal override void PrepareRequest(HttpRequestMessage request)
		{
			request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
		}
	}

	public class ServiceLocalException : Exception
	{
		public ServiceLocalException(string message) : base(message)
		{
		}
	}

	public class ServiceRequestException : Exception
	{
		public ServiceRequestException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// An error answer of the server, with its EWS error code (ErrorItemNotFound, ...).
	/// </summary>
	public class ServiceResponseException : Exception
	{
		public ServiceResponseException(string message, string errorCode) : base(message)
		{
			ErrorCode = errorCode;
		}

		/// <summary>
		/// The code is kept as the raw string from the answer; the library's ErrorCode is a
		/// ServiceError enum value.
		/// </summary>
		public string ErrorCode { get; private set; }
	}
}
