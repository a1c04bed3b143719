/*
 * Defines the Azure messaging targets; Description supplies the topic-subscription display label.
 */
using System.ComponentModel;

namespace Decisions.AzureServiceBus
{
	public enum AzureMessagingType
	{
		Queue,

		[Description("Subscription to Topic")]
		TopicSubscription
    }
}
