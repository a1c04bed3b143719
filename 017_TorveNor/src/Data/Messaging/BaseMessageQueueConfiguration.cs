/*
 * Persists the settings of one message queue: enabled flag, peek, pop and lease permissions,
 * allowed IPs, service exposure and listen hold time. The live queue is looked up by this entity's
 * EntityName through MessageServerEndpoint, so the name is what links the two. In the admin UI it
 * offers Edit and, when the queue holds messages, a peek view of up to 10 messages as JSON and a
 * pop-all action. Saving resyncs the endpoint's queues, and deleting removes the named queue.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace TorveNor.Data.Messaging
{
	[ORMEntity()]
	public abstract class BaseMessageQueueConfiguration : AbstractFolderEntity, IValidationSource, IManualArchiveEntity
	{
		[ORMPrimaryKeyField]
		private string id;
		/// <summary>
		/// Stored through StringArrayFieldConverter rather than as a plain column.
		/// </summary>
		[ORMField(typeof(StringArrayFieldConverter))]
		private string[] ipsAllowed;
		[ORMField]
		private bool enabled = true;
		[ORMField]
		private bool allowPeek;
		[ORMField]
		private bool allowPop;
		[ORMField]
		private bool allowLease;
		[ORMField]
		private bool exposeInService;
		/// <summary>
		/// Defaults to 60 seconds until changed and saved.
		/// </summary>
		[ORMField]
		private int listenMaxHoldInSeconds = 60;

		/// <summary>
		/// Every configuration is filed under the message server folder.
		/// </summary>
		protected BaseMessageQueueConfiguration()
		{
			this.EntityFolderID = Constants.MESSAGE_SERVER_FOLDER_ID;
		}

		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
	        var result = new List<BaseActionType>(
	            base.GetActions(userContext, types).Concat(
	                new BaseActionType[] {new EditEntityAction(this.GetType(), "Edit", null)}));

	        // A missing queue counts as zero messages, so the peek and pop actions are then left
	        // out.
	        long totalMessageCount = MessageServerEndpoint.GetQueueByName(this.EntityName)?.MessageCount ?? 0;
	        if (totalMessageCount > 0)
	        {
				// Label example: with 25 messages it reads "Show First 10 of 25 Messages"; with 4
				// it reads "Show 4 Messages".
				result.Add(new DisplayHtmlTextAction("Show " + (totalMessageCount > 10 ? $"First 10 of {totalMessageCount}" : totalMessageCount.ToString()) + " Messages", string.Empty, new InvokeServiceMethodWithAnyReturn(GetMessageQueueMessagesJson)));
				result.Add(new ConfirmAction("Pop All Messages", string.Empty, new InvokeServiceMethod(PopAllMessages), "Pop All Messages", "Are you sure you want to pop (remove) all messages from this queue?"));
			}

			return result.ToArray();
        }

		/// <summary>
		/// Static, so it reloads the configuration by id. It returns errors as preformatted text
		/// instead of throwing, so the display action always has something to show.
		/// </summary>
		private static string GetMessageQueueMessagesJson(AbstractUserContext userContext, string queueConfigurationId)
		{
			BaseMessageQueueConfiguration configuration = GetEntityById(queueConfigurationId) as BaseMessageQueueConfiguration;
			if (configuration == null || string.IsNullOrWhiteSpace(configuration.EntityName))
			{
				return "<pre>{ error: \"Configuration not found\" }</pre>";
			}

			IMessageQueue queue = MessageServerEndpoint.GetQueueByName(configuration.EntityName);
			if (queue == null)
			{
				return "<pre>{ error: \"Message queue not found\" }</pre>";
			}

			StringBuilder json = new StringBuilder();

			using (JsonWriter jw = new JsonTextWriter(new StringWriter(json)))
			{
				jw.Formatting = Formatting.Indented;

				jw.WriteStartObject();

				jw.WritePropertyName("Queue Configuration ID");
				jw.WriteValue(configuration.Id);

				jw.WritePropertyName("Queue Name");
				jw.WriteValue(queue.Name);

				// Peek leaves the messages on the queue; at most 10 are read, under the handler id
				// "INTERNAL".
				MessageQueueMessage[] messagesList = queue.GetMessages("INTERNAL", 10, MessageFetchType.PeekMessage, blockForMessage: false, afterDateTime: null);
				for (int i = 0; i < messagesList.Length; i++)
				{
					jw.WritePropertyName($"Item {i}");
					jw.WriteStartObject();

					MessageQueueMessage message = messagesList[i];

					jw.WritePropertyName("Id");
					jw.WriteValue(message.Id);

					jw.WritePropertyName("Sequence");
					jw.WriteValue(message.Sequence);

					jw.WritePropertyName("Payload");

					string payload = message.StringPayload;
					// A payload starting with '{' is embedded raw as a JSON object. Any other text
					// is written as a quoted string, and a null payload is written as false.
					if (payload != null && payload.Length > 0 && payload[0] == '{')
					{
						jw.WriteRawValue(payload);
					}
					else if (payload != null)
					{
						jw.WriteValue(payload);
					}
					else
					{
						jw.WriteValue(false);
					}

					jw.WriteEndObject();
				}

				jw.WriteEndObject();
				jw.Close();
			}

			StringBuilder sb = new StringBuilder();
			sb.Append("<pre>");
			// The whole JSON is HTML-encoded so that payload content shows as text inside the pre
			// block.
			sb.Append(WebUtility.HtmlEncode(json.ToString()));
			sb.Append("</pre>");

			return sb.ToString();
		}

		/// <summary>
		/// Unlike the JSON view, this reports a missing configuration or queue by throwing
		/// BusinessRuleException.
		/// </summary>
		private static void PopAllMessages(AbstractUserContext userContext, string queueConfigurationId)
		{
			BaseMessageQueueConfiguration configuration = GetEntityById(queueConfigurationId) as BaseMessageQueueConfiguration;
			if (configuration == null || string.IsNullOrWhiteSpace(configuration.EntityName))
			{
				throw new BusinessRuleException("Configuration not found.");
			}

			IMessageQueue queue = MessageServerEndpoint.GetQueueByName(configuration.EntityName);
			if (queue == null)
			{
				throw new BusinessRuleException("Message queue not found.");
			}

			if (queue.MessageCount > 0)
			{
				// Pops as many messages as the count read just before the call, so messages pushed
				// after that read are not requested.
				queue.GetMessages("INTERNAL", (int)queue.MessageCount, MessageFetchType.PopMessage, blockForMessage: false, afterDateTime: null);
			}
		}

		[PropertyHidden]
		public string Id
		{
			get => this.id;
			set => id = value;
		}

		[PropertyClassification("Data")]
		public bool Enabled
		{
			get => this.enabled;
			set => enabled = value;
		}

		[PropertyClassification("Patterns")]
		public bool AllowPeek
		{
			get => this.allowPeek;
			set => this.allowPeek = value;
		}

		[PropertyClassification("Patterns")]
		public bool AllowPop
		{
			get => this.allowPop;
			set => this.allowPop = value;
		}

		[PropertyClassification("Patterns")]
		public bool AllowLease
		{
			get => this.allowLease;
			set => this.allowLease = value;
		}

		[PropertyClassification(1, "IPs Allowed", "Security")]
		public string[] IpsAllowed
		{
			get => this.ipsAllowed;
			set => this.ipsAllowed = value;
		}

		[PropertyClassification(1, "Expose in Service", "Communication")]
		public bool ExposeInService
		{
			get => this.exposeInService;
			set => this.exposeInService = value;
		}

		[PropertyClassification(2, "Listen Max Hold (Seconds)", "Communication")]
		public int ListenMaxHoldInSeconds
		{
			get => this.listenMaxHoldInSeconds;
			set => this.listenMaxHoldInSeconds = value;
		}

		/// <summary>
		/// Reports no issues; it hides the base member with new rather than overriding it.
		/// </summary>
		public new ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();

			return issues.ToArray();
		}

		/// <summary>
		/// Resyncs the endpoint's queues so that the saved settings reach the live queues.
		/// </summary>
		public override void AfterSave()
		{
			MessageServerEndpoint.SyncQueues();
		}

		public override void AfterDelete()
		{
			// Removes the live queue before the base delete handling runs.
			MessagingService.RemoveQueue(this.EntityName);
			base.AfterDelete();
		}
	}
}
