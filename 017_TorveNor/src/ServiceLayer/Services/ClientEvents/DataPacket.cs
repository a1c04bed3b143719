/*
 * Holds a typed, fixed-length payload and turns it into the byte form used on the socket: a 16-bit
 * message type, a 32-bit length, then the raw buffer bytes.
 */
using System;
using System.IO;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class DataPacket
    {
        public readonly int Length;
        public readonly MessageTypes MessageType;

        public byte[] Buffer;

        /// <summary>
        /// Buffer is allocated as Length zero bytes. Callers fill it in place.
        /// </summary>
        public DataPacket(MessageTypes type, int length)
        {
            MessageType = type;
            Length = length;
            Buffer = new byte[Length];
        }

        /// <summary>
        /// A null packet gives an empty array. BinaryWriter writes little-endian values and adds no
        /// length prefix to the byte array, so a 3-byte buffer becomes 2 + 4 + 3 = 9 bytes.
        /// </summary>
        public static byte[] GetDataPacketBytes(DataPacket dataPacket)
        {
            if (dataPacket == null)
            {
                return new byte[0];
            }

            using ( MemoryStream ms = new MemoryStream() )
            using ( BinaryWriter writer = new BinaryWriter(ms) )
            {
                writer.Write((Int16)dataPacket.MessageType);
                writer.Write(dataPacket.Length);
                writer.Write(dataPacket.Buffer);
                return ms.ToArray();
            }
        }
    }
}
