/*
 * Turns a Kafka key or value into a byte array, and gives null when the field is null.
 */
using System;
using Confluent.Kafka;

namespace Decisions.Kafka
{
    internal class ByteArrayDeserializer : IDeserializer<byte[]>
    {
        public byte[] Deserialize(ReadOnlySpan<byte> data, bool isNull, SerializationContext context)
        {
           
            return isNull ? null : data.ToArray();
        }
    }
}
