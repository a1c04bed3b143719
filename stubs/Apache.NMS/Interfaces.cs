// Stand-in for Apache.NMS (not served): the client interfaces the ActiveMQ module calls; the AMQP 1.0
// implementations are under ActiveMQ/.
using System;
using System.Collections;

namespace Apache.NMS
{
	public interface IConnectionFactory
	{
		IConnection CreateConnection();
		IConnection CreateConnection(string userName, string password);
	}

	public interface IConnection : IDisposable
	{
		ISession CreateSession();
		ISession CreateSession(AcknowledgementMode acknowledgementMode);
		void Start();
		void Close();
	}

	public interface ISession : IDisposable
	{
		IQueue GetQueue(string name);
		IMessageConsumer CreateConsumer(IDestination destination);
		IMessageProducer CreateProducer(IDestination destination);
		IQueueBrowser CreateBrowser(IQueue queue);
		IBytesMessage CreateBytesMessage(byte[] body);
		ITextMessage CreateTextMessage(string text);
		void Close();
	}

	public interface IDestination : IDisposable
	{
	}

	public interface IQueue : IDestination
	{
		string QueueName { get; }
	}

	public interface IMessageConsumer : IDisposable
	{
		IMessage Receive(TimeSpan timeout);
		IMessage ReceiveNoWait();
		void Close();
	}

	public interface IMessageProducer : IDisposable
	{
		MsgDeliveryMode DeliveryMode { get; set; }
		void Send(IMessage message);
		void Close();
	}

	public interface IQueueBrowser : IEnumerable, IDisposable
	{
		void Close();
	}

	public interface IPrimitiveMap
	{
		object this[string key] { get; set; }
		ICollection Keys { get; }
		int Count { get; }
	}

	/// <summary>
	/// Apache.NMS's IMessage also has the correlation id, destination, timestamp, priority and
	/// redelivery headers, but this stub only has the id, type, properties and Acknowledge.
	/// </summary>
	public interface IMessage
	{
		string NMSMessageId { get; set; }
		string NMSType { get; set; }
		IPrimitiveMap Properties { get; }
		void Acknowledge();
	}

	public interface IBytesMessage : IMessage
	{
		byte[] Content { get; set; }
	}

	public interface ITextMessage : IMessage
	{
		string Text { get; set; }
	}
}
