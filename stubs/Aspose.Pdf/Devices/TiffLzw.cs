// Stand-in for Aspose.Pdf (not served): the LZW coding of TIFF strips (codes of 9 to 12 bits, most significant bit first, early change).
using System.Collections.Generic;
using System.IO;

namespace Aspose.Pdf.Devices
{
	internal static class TiffLzw
	{
		private const int ClearCode = 256;
		private const int EndOfInformation = 257;

		public static byte[] Encode(byte[] data)
		{
			MemoryStream output = new MemoryStream();
			int bitBuffer = 0;
			int bitCount = 0;
			int codeLength = 9;

			void Emit(int code)
			{
				bitBuffer = (bitBuffer << codeLength) | code;
				bitCount += codeLength;
				while (bitCount >= 8)
				{
					output.WriteByte((byte)(bitBuffer >> (bitCount - 8)));
					bitCount -= 8;
				}
				bitBuffer &= (1 << bitCount) - 1;
			}

			Dictionary<long, int> table = new Dictionary<long, int>();
			int nextCode = 258;

			// A full table is cleared; otherwise the codes grow by a bit once the next code no
			// longer fits (the decoder, one entry behind, grows at the same code).
			void NextCodeAdded()
			{
				if (nextCode == 4094)
				{
					Emit(ClearCode);
					table.Clear();
					nextCode = 258;
					codeLength = 9;
				}
				else if (nextCode > (1 << codeLength) - 1)
				{
					codeLength++;
				}
			}

			Emit(ClearCode);
			if (data.Length == 0)
			{
				Emit(EndOfInformation);
			}
			else
			{
				int prefix = data[0];
				for (int i = 1; i < data.Length; i++)
				{
					long key = ((long)prefix << 8) | data[i];
					int code;
					if (table.TryGetValue(key, out code))
					{
						prefix = code;
						continue;
					}

					Emit(prefix);
					table[key] = nextCode++;
					NextCodeAdded();
					prefix = data[i];
				}
				Emit(prefix);
				// The decoder adds one more entry on reading this last code, so the code length
				// follows that entry before the end code.
				nextCode++;
				NextCodeAdded();
				Emit(EndOfInformation);
			}
			if (bitCount > 0)
			{
				output.WriteByte((byte)(bitBuffer << (8 - bitCount)));
			}
			return output.ToArray();
		}
	}
}
