using System;
using System.IO;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class DataPacket
    {
        public readonly int Length;
        public readonly MessageTypes MessageType;
        public byte[] Buffer;

        public DataPacket(MessageTypes type, int length)
        {
            MessageType = type;
            Length = length;
            Buffer = new byte[Length];
        }

        /// <summary>
        /// Frame layout: a 2-byte message type, a 4-byte length, then the payload bytes. A null
        /// packet gives an empty array.
        /// </summary>
        public static byte[] GetDataPacketBytes (DataPacket dataPacket)
        {
            if (dataPacket == null)
                return new byte[0];
	            
            using (var ms = new MemoryStream())
            {
                using (var writer = new BinaryWriter(ms))
                {
                    writer.Write((Int16) dataPacket.MessageType);
                    writer.Write(dataPacket.Length);
                    // Writes the whole Buffer, whatever Length says. The frame is only consistent
                    // while Buffer.Length equals Length.
                    writer.Write(dataPacket.Buffer);
	                    
                    // ToArray copies only the bytes written, so no zero-filled tail follows the
                    // frame. Such tail bytes would be read back as a zero type and treated as the
                    // end of the stream.
                    return ms.ToArray();
                }
            }
        }
    }
}
