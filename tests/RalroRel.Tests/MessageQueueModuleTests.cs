using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Decisions.ActiveMessageQueue;
using Decisions.AzureServiceBus;
using Decisions.IBMMQ;
using Decisions.Kafka;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// The message queue modules behind the licence: the module's initializer and settings as the
	/// boot and the settings editor run them, a queue definition saved in the message queues folder,
	/// a flow registered on it, a message sent to the queue, and the flow the received message
	/// starts (it sends the message's body on to a reply queue, read back with the module's step).
	/// </summary>
	[Collection("Server")]
	public class MessageQueueModuleTests
	{
		private const string QUEUES_FOLDER = "MESSAGE_QUEUES_FOLDER_ID";

		private readonly ServerFixture server;

		public MessageQueueModuleTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Stores a flow built in code: start, the given step with the given inputs (the received
		/// message is the flow's "Message"), end. The caller deletes the returned element.
		/// </summary>
		private static ElementRegistration StoreFlow(string name, IStep step, out string flowId, params IInputMapping[] inputs)
		{
			Flow flow = new Flow(name);
			flow.Id = SequentialGuid.NewGuid().ToString();
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			FlowStep forward = flow.AddStep(new FlowStep(step) { Name = "Forward" });
			foreach (IInputMapping input in inputs)
				forward.AddInputMapping(input);
			FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
			flow.AddStepConnection(start, "done", 0, forward, 0);
			flow.AddStepConnection(forward, "Done", 0, end, 0);
			string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
			DynamicORM orm = new DynamicORM();
			ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
			registration.SetData(ObjectGraphSerializer.Serialize(flow));
			orm.Store(registration);
			flowId = flow.Id;
			return registration;
		}

		/// <summary>
		/// A flow that writes the received message's body to the file, with the core step
		/// "Create File".
		/// </summary>
		private static ElementRegistration StoreFileWritingFlow(string name, string file, out string flowId)
		{
			return StoreFlow(name, new InvokeMethodStep(typeof(FileSteps).FullName, nameof(FileSteps.CreateFile), null), out flowId,
				new ConstantInputMapping { InputDataName = "fileName", Value = file },
				new SelectValueInputMapping { InputDataName = "data", DataPath = "Message.Payload" });
		}

		/// <summary>
		/// Waits up to a minute for the file the flow writes and gives its text.
		/// </summary>
		private static string WaitForFile(string file)
		{
			for (DateTime until = DateTime.Now.AddSeconds(60); DateTime.Now < until; Thread.Sleep(500))
			{
				if (File.Exists(file))
				{
					Thread.Sleep(200);
					return File.ReadAllText(file);
				}
			}
			return null;
		}

		/// <summary>
		/// ActiveMQ (Debian's activemq, STOMP connector on 127.0.0.1:61613): a message pushed to the
		/// inbound queue through the platform's messaging is received by the module's consumer job,
		/// which starts the registered flow; its "Put Message in Active Queue" step sends the body to
		/// the reply queue, where "Get String from Active Queue" reads it. Messages sent to a queue,
		/// by the step and pushed through the platform's messaging, are fetched back with their body.
		/// </summary>
		[Fact]
		public void AnActiveMQMessageStartsTheRegisteredFlow()
		{
			Assert.Null(server.Failure);
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new ActiveMQSettings().Initialize();
				ActiveMQSettings settings = ModuleSettingsAccessor<ActiveMQSettings>.GetSettings();
				settings.Server = "127.0.0.1";
				settings.UseDefaultPort = false;
				settings.PortNumber = 61613;
				ModuleSettingsAccessor<ActiveMQSettings>.SaveSettings();

				ActiveMessageQueue reply = new ActiveMessageQueue(null, "test.reply." + suffix) { EntityFolderID = QUEUES_FOLDER };
				orm.Store(reply);
				ElementRegistration flow = StoreFlow("ActiveMQ forward " + suffix, new PutMessageInActiveQueue { QueueName = reply.DisplayName }, out string flowId,
					new SelectValueInputMapping { InputDataName = "Message Data", DataPath = "Message.Payload" });
				MessageQueueFlowRegistration listening = new MessageQueueFlowRegistration { MessageQueueName = "test.in." + suffix, FlowId = flowId, NumberOfActiveFlows = 1, FetchType = MessageFetchType.PopMessage, EntityFolderID = QUEUES_FOLDER };
				orm.Store(listening);
				ActiveMessageQueue inbound = new ActiveMessageQueue(null, "test.in." + suffix) { EntityFolderID = QUEUES_FOLDER };
				try
				{
					orm.Store(inbound);
					MessagingService.GetQueueByName(inbound.DisplayName).PushMessage(Guid.NewGuid().ToString(), "order 42 shipped");

					string[] received = null;
					for (DateTime until = DateTime.Now.AddSeconds(60); received == null && DateTime.Now < until; Thread.Sleep(500))
					{
						ResultData result = new GetStringFromActiveQueue { QueueName = reply.DisplayName, MessageCount = 10 }.Run(new StepStartData());
						if (result.ResultPath == "Done")
							received = (string[])result["Messages"];
					}
					Assert.Equal(new[] { "order 42 shipped" }, received);

					IMessageQueue replyQueue = MessagingService.GetQueueByName(reply.DisplayName);
					Assert.Equal(Encoding.UTF8.GetBytes("order 42 shipped"), replyQueue.GetMessage(null, MessageFetchType.PopMessage, false).Payload);
					replyQueue.PushMessage(Guid.NewGuid().ToString(), "order 43 shipped");
					Assert.Equal(Encoding.UTF8.GetBytes("order 43 shipped"), replyQueue.GetMessage(null, MessageFetchType.PopMessage, false).Payload);
				}
				finally
				{
					inbound.StopQueue();
					orm.Delete(listening);
					orm.Delete(inbound);
					orm.Delete(reply);
					orm.Delete(flow);
				}
			}
		}

		/// <summary>
		/// IBM MQ (its queue manager's AMQP channel, here the AMQP 1.0 broker stand-in of
		/// stubs/AmqpBroker on 127.0.0.1:5672): a message pushed to the queue definition through the
		/// platform's messaging is taken by the module's handler job, which starts the registered
		/// flow; the flow writes the message's body to a file. A renamed queue is registered under its
		/// new name only.
		/// </summary>
		[Fact]
		public void AnIBMMQMessageStartsTheRegisteredFlow()
		{
			Assert.Null(server.Failure);
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
			string file = Path.Combine(Path.GetTempPath(), "ibmmq-" + suffix + ".txt");
			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new IBMMQSettings().Initialize();
				ElementRegistration flow = StoreFileWritingFlow("IBM MQ to file " + suffix, file, out string flowId);
				MessageQueueFlowRegistration listening = new MessageQueueFlowRegistration { MessageQueueName = "IBM " + suffix, FlowId = flowId, NumberOfActiveFlows = 1, FetchType = MessageFetchType.PopMessage, EntityFolderID = QUEUES_FOLDER };
				orm.Store(listening);
				IBMMessageQueue queue = new IBMMessageQueue { DisplayName = "IBM " + suffix, Queue = "DEV.QUEUE." + suffix, Host = "127.0.0.1", Port = 5672, QueueManager = "QM1", Channel = "DEV.APP.SVRCONN", EntityFolderID = QUEUES_FOLDER };
				try
				{
					orm.Store(queue);
					// An MQ message id is 24 bytes, given as Base64.
					MessagingService.GetQueueByName(queue.DisplayName).PushMessage(Convert.ToBase64String(Guid.NewGuid().ToByteArray().Concat(new byte[8]).ToArray()), "invoice 7 paid");
					Assert.Equal("invoice 7 paid", WaitForFile(file));

					queue.DisplayName = "IBM renamed " + suffix;
					orm.Store(queue);
					Assert.Null(MessagingService.GetQueueByName("IBM " + suffix));
					Assert.NotNull(MessagingService.GetQueueByName(queue.DisplayName));
				}
				finally
				{
					queue.StopQueue();
					orm.Delete(listening);
					orm.Delete(queue);
					orm.Delete(flow);
					File.Delete(file);
				}
			}
		}

		/// <summary>
		/// Kafka (the Kafka broker stand-in of stubs/KafkaBroker on 127.0.0.1:9092, through
		/// Confluent.Kafka): a message pushed to the queue definition is produced to its topic, the
		/// module's handler job consumes it in the queue's group and starts the registered flow,
		/// which writes the message's body to a file.
		/// </summary>
		[Fact]
		public void AKafkaMessageStartsTheRegisteredFlow()
		{
			Assert.Null(server.Failure);
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
			string file = Path.Combine(Path.GetTempPath(), "kafka-" + suffix + ".txt");
			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new KafkaMQSettings().Initialize();
				ElementRegistration flow = StoreFileWritingFlow("Kafka to file " + suffix, file, out string flowId);
				MessageQueueFlowRegistration listening = new MessageQueueFlowRegistration { MessageQueueName = "Kafka " + suffix, FlowId = flowId, NumberOfActiveFlows = 1, FetchType = MessageFetchType.PopMessage, EntityFolderID = QUEUES_FOLDER };
				orm.Store(listening);
				KafkaMessageQueue queue = new KafkaMessageQueue { DisplayName = "Kafka " + suffix, Topic = "orders-" + suffix, GroupID = "test-" + suffix, OverrideConnection = true, BootstrapServers = new[] { new KafkaServerInfo { Host = "127.0.0.1", Port = "9092" } }, EntityFolderID = QUEUES_FOLDER };
				try
				{
					orm.Store(queue);
					MessagingService.GetQueueByName(queue.DisplayName).PushMessage(Guid.NewGuid().ToString(), Encoding.UTF8.GetBytes("parcel 9 delivered"));
					Assert.Equal("parcel 9 delivered", WaitForFile(file));
				}
				finally
				{
					queue.StopQueue();
					orm.Delete(listening);
					orm.Delete(queue);
					orm.Delete(flow);
					File.Delete(file);
				}
			}
		}

		/// <summary>
		/// Azure Service Bus (the AMQP broker stand-in over TLS on 127.0.0.1:5671, with its
		/// claims-based security node, through the Service Bus client): a message pushed to the
		/// queue definition is sent to the queue, received by the module's handler job and starts
		/// the registered flow, which writes its body to a file.
		/// </summary>
		[Fact]
		public void AnAzureServiceBusMessageStartsTheRegisteredFlow()
		{
			Assert.Null(server.Failure);
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
			string file = Path.Combine(Path.GetTempPath(), "servicebus-" + suffix + ".txt");
			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new AzureServiceBusSettings().Initialize();
				ElementRegistration flow = StoreFileWritingFlow("Service Bus to file " + suffix, file, out string flowId);
				MessageQueueFlowRegistration listening = new MessageQueueFlowRegistration { MessageQueueName = "Service Bus " + suffix, FlowId = flowId, NumberOfActiveFlows = 1, FetchType = MessageFetchType.PopMessage, EntityFolderID = QUEUES_FOLDER };
				orm.Store(listening);
				AzureMessageQueue queue = new AzureMessageQueue { DisplayName = "Service Bus " + suffix, QueueName = "orders-" + suffix, MessagingType = AzureMessagingType.Queue, EntityFolderID = QUEUES_FOLDER,
					CustomConnectionString = "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=RootManageSharedAccessKey;SharedAccessKey=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("ralrorel-test-key")) };
				try
				{
					orm.Store(queue);
					MessagingService.GetQueueByName(queue.DisplayName).PushMessage(Guid.NewGuid().ToString(), Encoding.UTF8.GetBytes("crate 3 loaded"));
					Assert.Equal("crate 3 loaded", WaitForFile(file));
				}
				finally
				{
					queue.StopQueue();
					orm.Delete(listening);
					orm.Delete(queue);
					orm.Delete(flow);
					File.Delete(file);
				}
			}
		}

		/// <summary>
		/// The message server endpoint's Get reads a queue's messages and leaves them there, for a
		/// Pop to take them out.
		/// </summary>
		[Fact]
		public void GettingMessagesFromTheEndpointLeavesThemInTheQueue()
		{
			Assert.Null(server.Failure);
			LocalMessageQueue queue = new LocalMessageQueue(new LocalMessageQueueConfiguration { EntityName = "get " + Guid.NewGuid().ToString("N"), StorageType = StorageType.InMemory });
			MessagingService.AddQueue(queue);
			try
			{
				queue.PushMessage(Guid.NewGuid().ToString(), "order 44 packed");
				MessageServerEndpoint endpoint = new MessageServerEndpoint();
				Assert.Single(endpoint.GetMessages(new SystemUserContext(), queue.Name, "reader", 10));
				Assert.Single(endpoint.PopMessages(new SystemUserContext(), queue.Name, "reader", 10));
			}
			finally
			{
				MessagingService.RemoveQueue(queue.Name);
			}
		}
	}
}
