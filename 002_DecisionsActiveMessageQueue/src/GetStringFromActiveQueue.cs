/*
 * Flow step that reads up to MessageCount messages from a configured ActiveMQ queue through a
 * queue browser, which reads messages without taking them off the queue. The browser runs on a
 * session from ActiveMQConnectionManager. Byte messages are decoded as UTF-8 and text messages are
 * passed through. The collected strings go out on the Done outcome as Messages, and if none were
 * read the step ends on No Message.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Decisions.ActiveMessageQueue
{
	[Writable]
	[ValidationRules]
	[AutoRegisterStep("Get String from Active Queue", "Integration/ActiveMQ")]
	public class GetStringFromActiveQueue : BaseActiveMQCustomSteps, ISyncStep, IDataConsumer, IDefaultInputMappingStep
	{
		[WritableValue]
		private String queueName = null;

		/// <summary>
		/// Upper bound on the messages read per run. At 0 the loop breaks on the first message, so
		/// the step returns No Message.
		/// </summary>
		[WritableValue]
		private int msgCount = 0;

		[SelectStringEditor(nameof(QueueNames), SelectStringEditorType.DropdownList, true)]
		public String QueueName { get => queueName; set => queueName = value; }

		public int MessageCount { get => msgCount; set => msgCount = value; }
		public IInputMapping[] DefaultInputs => null;

		[PropertyHidden(true)]
		public String[] QueueNames
		{
			get
			{
				var queues = ModuleSettingsAccessor<ActiveMQSettings>.Instance.Queues;
				if (queues == null || queues.Length == 0)
				{
					return new string[] { "Configure Queues in /System/Settings" };
				}
				else
				{
					return queues.Select(x => x.GetFullQueueName()).ToArray();
				}

			}
			set { }
		}
		public DataDescription[] InputData
		{
			get
			{
				return new DataDescription[]
				{
				};
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]{
					new OutcomeScenarioData("Done", new DataDescription[] {
						new DataDescription(typeof(String), "Messages", true)
					}),
					new OutcomeScenarioData("No Message")
				};
			}
		}

		public TorveNor.ValidationIssue[] GetValidationIssues()
		{
			List<TorveNor.ValidationIssue> issues = new List<TorveNor.ValidationIssue>();
			return issues.ToArray();
		}
		public ResultData Run(StepStartData data)
		{
			var queue = ActiveMQUtils.GetQueueForName(queueName);
			var session = ActiveMQConnectionManager.GetSession(queue, true);
			var texts = new List<string>();
			try
			{
				var sessionQueue = session.GetQueue(queue.QueueName);
				using (var queueBrowser = session.CreateBrowser(sessionQueue))
				{
					int cnt = 0;
					foreach (var msg in queueBrowser)
					{
						// The check comes before each read, so exactly msgCount messages are taken
						// when the queue holds that many: with msgCount 3 and five messages
						// queued, three strings come back.
						if (cnt >= msgCount)
						{
							break;
						}
						var msgData = (msg as Apache.NMS.IBytesMessage)?.Content;
						// A message that is neither a bytes nor a text message yields null, which
						// is still added to the list.
						var text = msgData != null ? System.Text.Encoding.UTF8.GetString(msgData) : (msg as Apache.NMS.ITextMessage)?.Text;
						texts.Add(text);
						cnt++;
					}
				}
			}
			catch
			{
			}

			// Any failure while browsing is discarded by the catch above, so messages gathered
			// before it are still returned here.
			if (texts.Count > 0)
			{
				return new ResultData("Done", new DataPair[] {
				new DataPair("Messages", texts.ToArray())
			});
			}
			return new ResultData("No Message");
		}



	}
}
