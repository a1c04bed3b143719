using Confluent.Kafka.Serialization;

namespace Decisions.Kafka
{
    /// <summary>
    /// Pass-through deserializer; consumed keys and values come back as the raw bytes the broker
    /// delivered.
    /// </summary>
    internal class ByteArrayDeserializer : IDeserializer<byte[]>
    {
        public byte[] Deserialize(byte[] data)
        {
           
            return data;
        }
    }
}
