/*
 * Passes a byte array to Kafka unchanged, with no encoding step.
 */
using Confluent.Kafka;

namespace Decisions.Kafka
{
    internal class ByteArraySerializer : ISerializer<byte[]>
    {
        public byte[] Serialize(byte[] data, SerializationContext context)
        {
            
            return data;
        }
    }
}
