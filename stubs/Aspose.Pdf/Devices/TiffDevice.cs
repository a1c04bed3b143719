// Stand-in for Aspose.Pdf (not served): renders every page (PDFtoImage) into one multi-page RGB TIFF, written here.
using System.Collections.Generic;
using System.IO;
using PDFtoImage;
using SkiaSharp;

namespace Aspose.Pdf.Devices
{
	/// <summary>
	/// Renders every page at Resolution.X dpi and blends transparency onto white; Resolution.Y is
	/// only written into the header. Each page becomes one strip, either raw RGB or LZW-compressed.
	/// WriteTiff writes a little-endian header, then for each page the strip, a pad byte to an even
	/// offset, the bits-per-sample and resolution values, and a 12-entry IFD. Each IFD's offset is
	/// patched into the previous next-IFD pointer, and the last pointer stays zero.
	/// </summary>
	public class TiffDevice : DocumentDevice
	{
		public TiffDevice(Resolution resolution, TiffSettings settings)
		{
			Resolution = resolution;
			Settings = settings ?? new TiffSettings();
		}

		public TiffDevice(Resolution resolution) : this(resolution, new TiffSettings())
		{
		}

		public Resolution Resolution { get; private set; }

		public TiffSettings Settings { get; private set; }

		public override void Process(Document document, Stream output)
		{
			int pageCount = document.Pages.Count;
			byte[] pdf = document.ReadableBytes();

			List<byte[]> strips = new List<byte[]>();
			List<int> widths = new List<int>();
			List<int> heights = new List<int>();
			for (int i = 0; i < pageCount; i++)
			{
				using (SKBitmap bitmap = Conversion.ToImage(pdf, i, null, new RenderOptions(Dpi: Resolution.X)))
				{
					byte[] rgb = new byte[bitmap.Width * bitmap.Height * 3];
					int n = 0;
					for (int y = 0; y < bitmap.Height; y++)
					{
						for (int x = 0; x < bitmap.Width; x++)
						{
							SKColor color = bitmap.GetPixel(x, y);
							// Transparent parts of the page are white on paper.
							float alpha = color.Alpha / 255f;
							rgb[n++] = (byte)(color.Red * alpha + 255 * (1 - alpha));
							rgb[n++] = (byte)(color.Green * alpha + 255 * (1 - alpha));
							rgb[n++] = (byte)(color.Blue * alpha + 255 * (1 - alpha));
						}
					}
					strips.Add(Settings.Compression == CompressionType.LZW ? TiffLzw.Encode(rgb) : rgb);
					widths.Add(bitmap.Width);
					heights.Add(bitmap.Height);
				}
			}

			WriteTiff(output, strips, widths, heights);
		}

		private void WriteTiff(Stream output, List<byte[]> strips, List<int> widths, List<int> heights)
		{
			BinaryWriter writer = new BinaryWriter(output);
			writer.Write((byte)'I');
			writer.Write((byte)'I');
			writer.Write((ushort)42);
			long nextIfdPointer = output.Position;
			writer.Write((uint)0);

			const int entries = 12;
			for (int page = 0; page < strips.Count; page++)
			{
				uint stripOffset = (uint)output.Position;
				writer.Write(strips[page]);
				if (output.Position % 2 == 1)
					writer.Write((byte)0);

				uint bitsOffset = (uint)output.Position;
				writer.Write((ushort)8);
				writer.Write((ushort)8);
				writer.Write((ushort)8);
				uint resolutionOffset = (uint)output.Position;
				writer.Write((uint)Resolution.X);
				writer.Write((uint)1);
				writer.Write((uint)Resolution.Y);
				writer.Write((uint)1);

				uint ifdOffset = (uint)output.Position;
				long back = output.Position;
				output.Position = nextIfdPointer;
				writer.Write(ifdOffset);
				output.Position = back;

				writer.Write((ushort)entries);
				WriteEntry(writer, 256, 4, 1, (uint)widths[page]);
				WriteEntry(writer, 257, 4, 1, (uint)heights[page]);
				WriteEntry(writer, 258, 3, 3, bitsOffset);
				WriteEntry(writer, 259, 3, 1, Settings.Compression == CompressionType.LZW ? 5u : 1u);
				WriteEntry(writer, 262, 3, 1, 2);
				WriteEntry(writer, 273, 4, 1, stripOffset);
				WriteEntry(writer, 277, 3, 1, 3);
				WriteEntry(writer, 278, 4, 1, (uint)heights[page]);
				WriteEntry(writer, 279, 4, 1, (uint)strips[page].Length);
				WriteEntry(writer, 282, 5, 1, resolutionOffset);
				WriteEntry(writer, 283, 5, 1, resolutionOffset + 8);
				WriteEntry(writer, 296, 3, 1, 2);
				nextIfdPointer = output.Position;
				writer.Write((uint)0);
			}
			writer.Flush();
		}

		/// <summary>
		/// One IFD entry; a short value sits in the low bytes of the value field.
		/// </summary>
		private static void WriteEntry(BinaryWriter writer, ushort tag, ushort type, uint count, uint value)
		{
			writer.Write(tag);
			writer.Write(type);
			writer.Write(count);
			if (type == 3 && count == 1)
			{
				writer.Write((ushort)value);
				writer.Write((ushort)0);
			}
			else
			{
				writer.Write(value);
			}
		}
	}
}
