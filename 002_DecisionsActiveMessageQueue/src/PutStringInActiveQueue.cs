/*
 * Flow step that sends each string of a list input to a configured ActiveMQ queue as its own text
 * message. Unlike the bytes step, Run takes a shared session from ActiveMQConnectionManager and
 * disposes only the producer it creates. The same delivery mode, header properties and NMS type
 * are applied to every message in the list. The step ends on Done whether zero or many messages
 * were sent.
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

namespace Decisions.ActiveMessageQueue
{
	[Writable]
	[ValidationRules]
	[AutoRegisterStep("Put String in Active Queue", "Integration/ActiveMQ")]
	public class PutStringInActiveQueue : BaseActiveMQCustomSteps, ISyncStep, IDataConsumer, IDefaultInputMappingStep
	{
		/// <summary>
		/// Keys shared by InputData and Run; Run reads the texts input from data.Data as a string
		/// array.
		/// </summary>
		private const string INPUT_MSG_TYPE = "Message Type";
		private const string INPUT_MSG_TEXTS = "Message(s) Text";
		private const string INPUT_PERSISTENT = "Persistent?";
		private const string INPUT_HEADERS = "Headers";

		[WritableValue]
		private String queueName = null;
		[SelectStringEditor(nameof(QueueNames), SelectStringEditorType.DropdownList, true)]
		public String QueueName { get => queueName; set => queueName = value; }
		public IInputMapping[] DefaultInputs => null;

		[PropertyHidden(true)]
		public String[] QueueNames
		{
			get
			{
				var value = ModuleSettingsAccessor<ActiveMQSettings>.Instance.Queues;
				if (value == null || value.Length == 0)
				{
					return new string[] { "-- Configure Queues in /System/Settings" };
				}
				return value.Select(x => x.GetFullQueueName()).ToArray();

			}
			set { }
		}

		public DataDescription[] InputData
		{
			get
			{
				return new DataDescription[]
				{
					new DataDescription(typeof(String), INPUT_MSG_TEXTS, true),
					new DataDescription(new QuameVex(typeof(String)),INPUT_MSG_TYPE, false, true),
					new DataDescription(typeof(bool), INPUT_PERSISTENT),
					new DataDescription(new QuameVex(typeof(DataPair)), INPUT_HEADERS, true, true)
				};
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]{
					new OutcomeScenarioData("Done")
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
			var destinationQueue = session.GetQueue(queue.QueueName);
			using (var producer = session.CreateProducer(destinationQueue))
			{
				object msgPersistent = null;
				// A missing or non-bool Persistent? input leaves the producer's delivery mode
				// unchanged.
				if (data.TryGetValue(INPUT_PERSISTENT, out msgPersistent) && msgPersistent is bool)
				{
					bool usePersistance = (bool)msgPersistent;
					producer.DeliveryMode = usePersistance ? Apache.NMS.MsgDeliveryMode.Persistent : Apache.NMS.MsgDeliveryMode.NonPersistent;
				}
				var msgStr = data.Data[INPUT_MSG_TEXTS] as string[];
				DataPair[] messageProperties = null;
				if (data.ContainsKey(INPUT_HEADERS))
				{
					messageProperties = data[INPUT_HEADERS] as DataPair[];
				}

				// One message per array entry: three strings give three sends on one producer, and
				// an empty array sends nothing but still returns Done.
				foreach (var msgStrItem in msgStr)
				{
					var message = session.CreateTextMessage(msgStrItem);

					// Headers are copied onto each message separately, since every text message
					// carries its own property set. Later duplicate names overwrite earlier ones.
					foreach (var p in messageProperties ?? new DataPair[0])
					{
						message.Properties[p.Name] = p.OutputValue;
					}

					if (data.ContainsKey(INPUT_MSG_TYPE))
					{
						// The type is read inside the loop, so every message gets the same NMSType
						// value.
						message.NMSType = data.Data[INPUT_MSG_TYPE] as String;
					}
					producer.Send(message);
				}
			}
			return new ResultData("Done");
		}


	}
}
