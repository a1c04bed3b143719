using System.ComponentModel;
using System.Runtime.Serialization;

namespace Decisions.Kafka
{
    /// <summary>
    /// Whether a message may be handled again after a failure (at least once) or is counted as
    /// handled once it is taken from the topic (at most once).
    /// </summary>
    [DataContract]
    public enum KafkaMessageHandlingPreference
    {
        [EnumMember]
        [Description("At Least Once")]
        AtLeastOnce = 0,

        [EnumMember]
        [Description("At Most Once")]
        AtMostOnce = 1,
    }

    /// <summary>
    /// How a sent message is placed: without key (the producer spreads messages), on one given
    /// partition, or with a key that the queue's key flow makes from the message.
    /// </summary>
    [DataContract]
    public enum KafkaMessagePartitionPreference
    {
        [EnumMember]
        [Description("No Key")]
        NoKey = 0,

        [EnumMember]
        [Description("Post to Specific Partition")]
        SpecificPartition = 1,

        [EnumMember]
        [Description("Include Key (From Flow)")]
        IncludeKey = 2,
    }
}
