// Stand-in for Apache.NMS (not served): when a received message is settled with the broker.
namespace Apache.NMS
{
	public enum AcknowledgementMode
	{
		/// <summary>Settled (accepted) as soon as it is received.</summary>
		AutoAcknowledge,
		/// <summary>Settled by IMessage.Acknowledge; left unsettled it goes back to the queue when the session closes.</summary>
		ClientAcknowledge,
		/// <summary>As ClientAcknowledge: each message is settled on its own.</summary>
		IndividualAcknowledge
	}

	public enum MsgDeliveryMode
	{
		Persistent,
		NonPersistent
	}
}
