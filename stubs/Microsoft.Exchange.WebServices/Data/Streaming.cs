// Stand-in for Microsoft.Exchange.WebServices (not served): streaming notifications. A subscription is
// made with Subscribe; a connection holds one GetStreamingEvents request open for its lifetime, reads
// the SOAP envelopes the server writes into it as events arrive, raises OnNotificationEvent for each
// and OnDisconnect when the server ends the request or it fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
	public class StreamingSubscription
	{
		internal StreamingSubscription(ExchangeService service, string id)
		{
			Service = service;
			Id = id;
		}

		public string Id { get; private set; }

		public ExchangeService Service { get; private set; }

		public void Unsubscribe()
		{
			Service.Call(new XElement(ExchangeService.M + "Unsubscribe", new XElement(ExchangeService.M + "SubscriptionId", Id)));
		}
	}

	public class NotificationEvent
	{
		internal NotificationEvent(EventType eventType, DateTime timeStamp, FolderId parentFolderId, FolderId oldParentFolderId)
		{
			EventType = eventType;
			TimeStamp = timeStamp;
			ParentFolderId = parentFolderId;
			OldParentFolderId = oldParentFolderId;
		}

		public EventType EventType { get; private set; }

		public DateTime TimeStamp { get; private set; }

		public FolderId ParentFolderId { get; private set; }

		public FolderId OldParentFolderId { get; private set; }
	}

	public class NotificationEventArgs : EventArgs
	{
		internal NotificationEventArgs(StreamingSubscription subscription, IEnumerable<NotificationEvent> events)
		{
			Subscription = subscription;
			Events = events;
		}

		public StreamingSubscription Subscription { get; private set; }

		public IEnumerable<NotificationEvent> Events { get; private set; }
	}

	public class SubscriptionErrorEventArgs : EventArgs
	{
		internal SubscriptionErrorEventArgs(StreamingSubscription subscription, Exception exception)
		{
			Subscription = subscription;
			Exception = exception;
		}

		public StreamingSubscription Subscription { get; private set; }

		public Exception Exception { get; private set; }
	}

	public delegate void NotificationEventDelegate(object sender, NotificationEventArgs args);

	public delegate void SubscriptionErrorDelegate(object sender, SubscriptionErrorEventArgs args);

	public class StreamingSubscriptionConnection
	{
		private static readonly Regex ENVELOPE_END = new Regex("</([A-Za-z0-9_]+:)?Envelope>");

		private readonly ExchangeService service;
		private readonly int lifetime;
		private readonly List<StreamingSubscription> subscriptions = new List<StreamingSubscription>();

		/// <summary>
		/// lifetime: minutes (1 to 30) the server keeps the connection before it ends it.
		/// </summary>
		public StreamingSubscriptionConnection(ExchangeService service, int lifetime)
		{
			this.service = service;
			// A lifetime outside 1 to 30 is clamped here, for example 45 becomes 30. The library
			// instead rejects such a value with an ArgumentOutOfRangeException.
			this.lifetime = Math.Max(1, Math.Min(30, lifetime));
		}

		public event NotificationEventDelegate OnNotificationEvent;

		public event SubscriptionErrorDelegate OnDisconnect;

		public event SubscriptionErrorDelegate OnSubscriptionError;

		public bool IsOpen { get; private set; }

		public void AddSubscription(StreamingSubscription subscription)
		{
			subscriptions.Add(subscription);
		}

		/// <summary>
		/// Opens the request and reads it on a thread of its own.
		/// </summary>
		public void Open()
		{
			if (subscriptions.Count == 0)
			{
				throw new ServiceLocalException("The connection has no subscription.");
			}
			HttpResponseMessage response = service.Send(new XElement(ExchangeService.M + "GetStreamingEvents",
				new XElement(ExchangeService.M + "SubscriptionIds", subscriptions.Select(s => new XElement(ExchangeService.T + "SubscriptionId", s.Id))),
				new XElement(ExchangeService.M + "ConnectionTimeout", lifetime)), HttpCompletionOption.ResponseHeadersRead, true);
			IsOpen = true;
			Thread reader = new Thread(() => Read(response)) { IsBackground = true, Name = "EWS streaming notifications" };
			reader.Start();
		}

		public void Close()
		{
			// Only the flag is cleared. The open request is not cancelled, so the reader thread
			// stops only after its current read returns, and OnDisconnect is raised then. The
			// library ends the request at once.
			IsOpen = false;
		}

		private void Read(HttpResponseMessage response)
		{
			Exception error = null;
			try
			{
				using (response)
				using (StreamReader reader = new StreamReader(response.Content.ReadAsStreamAsync().GetAwaiter().GetResult(), Encoding.UTF8))
				{
					StringBuilder pending = new StringBuilder();
					char[] buffer = new char[4096];
					int read;
					while (IsOpen && (read = reader.Read(buffer, 0, buffer.Length)) > 0)
					{
						pending.Append(buffer, 0, read);
						Match end;
						while ((end = ENVELOPE_END.Match(pending.ToString())).Success)
						{
							string envelope = pending.ToString(0, end.Index + end.Length);
							pending.Remove(0, end.Index + end.Length);
							Dispatch(XDocument.Parse(envelope.Substring(Math.Max(0, envelope.IndexOf('<')))));
						}
					}
				}
			}
			catch (Exception e)
			{
				error = e;
			}
			IsOpen = false;
			foreach (StreamingSubscription subscription in subscriptions)
			{
				SubscriptionErrorDelegate handler = error != null && OnSubscriptionError != null ? OnSubscriptionError : OnDisconnect;
				if (handler != null)
				{
					handler(this, new SubscriptionErrorEventArgs(subscription, error));
				}
			}
		}

		private void Dispatch(XDocument envelope)
		{
			foreach (XElement notification in envelope.Descendants(ExchangeService.M + "Notification"))
			{
				string subscriptionId = (string)notification.Element(ExchangeService.T + "SubscriptionId");
				StreamingSubscription subscription = subscriptions.FirstOrDefault(s => s.Id == subscriptionId);
				if (subscription == null)
				{
					continue;
				}
				List<NotificationEvent> events = new List<NotificationEvent>();
				foreach (XElement element in notification.Elements().Where(e => e.Name.LocalName.EndsWith("Event")))
				{
					EventType eventType;
					if (!Enum.TryParse(element.Name.LocalName.Substring(0, element.Name.LocalName.Length - "Event".Length), out eventType))
					{
						continue;
					}
					events.Add(new NotificationEvent(eventType,
						ExchangeService.ParseDate((string)element.Element(ExchangeService.T + "TimeStamp")),
						FolderOf(element.Element(ExchangeService.T + "ParentFolderId")),
						FolderOf(element.Element(ExchangeService.T + "OldParentFolderId"))));
				}
				NotificationEventDelegate handler = OnNotificationEvent;
				if (events.Count > 0 && handler != null)
				{
					handler(this, new NotificationEventArgs(subscription, events));
				}
			}
		}

		private static FolderId FolderOf(XElement element)
		{
			return element == null ? null : new FolderId((string)element.Attribute("Id"));
		}
	}
}
