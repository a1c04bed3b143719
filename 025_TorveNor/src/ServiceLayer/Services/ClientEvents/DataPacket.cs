using System;
using System.IO;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// One framed message; on the wire it is a 2-byte type, then a 4-byte length, then Length bytes
    /// of payload.
    /// </summary>
    public class DataPacket
    {
        public readonly int Length;
        public readonly MessageTypes MessageType;
        public byte[] Buffer;

        /// <summary>
        /// Buffer is allocated at the given length; a negative length throws here.
        /// </summary>
        public DataPacket(MessageTypes type, int length)
        {
            MessageType = type;
            Length = length;
            Buffer = new byte[Length];
        }

        /// <summary>
        /// Returns the stream of bytes of the current datapacket to be sent across the network.
        /// </summary>
        /// <param name="dataPacket"></param>
        /// <returns></returns>
        public static byte[] GetDataPacketBytes(DataPacket dataPacket)
        {
            if (dataPacket == null)
                return new byte[0];

            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    // Type and length are written in BinaryWriter's little-endian order; a reader
                    // must use the same order.
                    writer.Write((Int16)dataPacket.MessageType);
                    writer.Write(dataPacket.Length);
                    writer.Write(dataPacket.Buffer);
                    // ToArray copies only the bytes written, so no zero-filled tail follows the
                    // frame.
                    return stream.ToArray();
                }
            }
        }
    }
}
