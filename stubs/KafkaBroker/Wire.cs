// Stand-in server: the Kafka wire protocol's primitive types, read from a request and written into a response.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace KafkaBroker
{
	public class Reader
	{
		private readonly byte[] data;
		public int Position;

		public Reader(byte[] data)
		{
			this.data = data;
		}

		public bool AtEnd => Position >= data.Length;

		public byte Int8() { return data[Position++]; }
		public short Int16() { short v = BinaryPrimitives.ReadInt16BigEndian(data.AsSpan(Position)); Position += 2; return v; }
		public int Int32() { int v = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(Position)); Position += 4; return v; }
		public long Int64() { long v = BinaryPrimitives.ReadInt64BigEndian(data.AsSpan(Position)); Position += 8; return v; }

		public string String()
		{
			short length = Int16();
			if (length < 0) return null;
			string s = Encoding.UTF8.GetString(data, Position, length);
			Position += length;
			return s;
		}

		public byte[] Bytes()
		{
			int length = Int32();
			if (length < 0) return null;
			byte[] b = new byte[length];
			Array.Copy(data, Position, b, 0, length);
			Position += length;
			return b;
		}

		public uint UVarint()
		{
			uint value = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = Int8();
				value |= (uint)(b & 0x7f) << shift;
				if ((b & 0x80) == 0) return value;
			}
		}

		/// <summary>Skips a flexible version's tagged fields.</summary>
		public void SkipTags()
		{
			uint count = UVarint();
			for (uint i = 0; i < count; i++)
			{
				UVarint();
				Position += (int)UVarint();
			}
		}
	}

	public class Writer
	{
		private readonly MemoryStream stream = new MemoryStream();

		public Writer Int8(byte v) { stream.WriteByte(v); return this; }
		public Writer Int16(short v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteInt16BigEndian(b, v); stream.Write(b); return this; }
		public Writer Int32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32BigEndian(b, v); stream.Write(b); return this; }
		public Writer Int64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64BigEndian(b, v); stream.Write(b); return this; }

		public Writer String(string s)
		{
			if (s == null) return Int16(-1);
			byte[] b = Encoding.UTF8.GetBytes(s);
			Int16((short)b.Length);
			stream.Write(b);
			return this;
		}

		public Writer Bytes(byte[] b)
		{
			if (b == null) return Int32(-1);
			Int32(b.Length);
			stream.Write(b);
			return this;
		}

		public Writer Raw(byte[] b)
		{
			stream.Write(b);
			return this;
		}

		public Writer UVarint(uint v)
		{
			while (v >= 0x80)
			{
				stream.WriteByte((byte)(v | 0x80));
				v >>= 7;
			}
			stream.WriteByte((byte)v);
			return this;
		}

		public byte[] ToArray() { return stream.ToArray(); }
	}

	/// <summary>CRC-32 (IEEE), the checksum of a version 1 message.</summary>
	public static class Crc32
	{
		private static readonly uint[] table = MakeTable();

		private static uint[] MakeTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		public static uint Compute(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data)
				crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
	}
}
