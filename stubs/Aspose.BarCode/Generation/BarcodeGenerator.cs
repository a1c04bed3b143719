// Stand-in for Aspose.BarCode (not served): draws a QR code of CodeText with QRCoder, each module
// XDimension wide at 96 dots per inch, without caption, its text in UTF-8 (so marked in the code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QRCoder;
using SkiaSharp;

namespace Aspose.BarCode.Generation
{
	public class BarcodeGenerator
	{
		private const float DPI = 96f;

		public BarcodeGenerator(BaseEncodeType encodeType)
		{
			EncodeType = encodeType;
			Parameters = new BaseGenerationParameters();
		}

		public BarcodeGenerator(BaseEncodeType encodeType, string codeText) : this(encodeType)
		{
			CodeText = codeText;
		}

		public BaseEncodeType EncodeType { get; private set; }

		public string CodeText { get; set; }

		public BaseGenerationParameters Parameters { get; private set; }

		/// <summary>
		/// Writes the code's picture to stream in the given format: PNG as QRCoder draws it, JPEG
		/// re-encoded by SkiaSharp, GIF as a black and white picture.
		/// </summary>
		public void Save(Stream stream, BarCodeImageFormat format)
		{
			if (format == null)
			{
				throw new ArgumentNullException("format");
			}
			if (EncodeType != EncodeTypes.QR)
			{
				throw new NotSupportedException("Only QR codes can be generated: " + EncodeType);
			}
			int pixelsPerModule = Math.Max(1, (int)Math.Round(Parameters.Barcode.XDimension.Inches * DPI));
			using (QRCodeGenerator generator = new QRCodeGenerator())
			using (QRCodeData data = generator.CreateQrCode(CodeText ?? string.Empty, QRCodeGenerator.ECCLevel.L, true, false, QRCodeGenerator.EciMode.Utf8))
			{
				byte[] png = new PngByteQRCode(data).GetGraphic(pixelsPerModule);
				if (format == BarCodeImageFormat.Png)
				{
					stream.Write(png, 0, png.Length);
					return;
				}
				using (SKBitmap bitmap = SKBitmap.Decode(png))
				{
					if (format == BarCodeImageFormat.Jpeg)
					{
						bitmap.Encode(stream, SKEncodedImageFormat.Jpeg, 100);
					}
					else
					{
						WriteGif(stream, bitmap);
					}
				}
			}
		}

		/// <summary>
		/// A GIF of two colours (black, white) whose LZW codes are the pixels themselves: a clear
		/// code before every two pixels keeps the codes 3 bits wide.
		/// </summary>
		private static void WriteGif(Stream stream, SKBitmap bitmap)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes("GIF89a"));
			writer.Write((ushort)bitmap.Width);
			writer.Write((ushort)bitmap.Height);
			writer.Write(new byte[] { 0x80, 0, 0, 0, 0, 0, 255, 255, 255, 0x2C, 0, 0, 0, 0 });
			writer.Write((ushort)bitmap.Width);
			writer.Write((ushort)bitmap.Height);
			writer.Write(new byte[] { 0, 2 });
			List<byte> codes = new List<byte>();
			int bits = 0, used = 0;
			Action<int> put = code =>
			{
				bits |= code << used;
				for (used += 3; used >= 8; used -= 8, bits >>= 8)
				{
					codes.Add((byte)bits);
				}
			};
			int count = 0;
			for (int y = 0; y < bitmap.Height; y++)
			{
				for (int x = 0; x < bitmap.Width; x++, count++)
				{
					if (count % 2 == 0)
					{
						put(4);
					}
					SKColor color = bitmap.GetPixel(x, y);
					put(color.Red + color.Green + color.Blue < 384 ? 0 : 1);
				}
			}
			put(5);
			if (used > 0)
			{
				codes.Add((byte)bits);
			}
			for (int start = 0; start < codes.Count; start += 255)
			{
				int length = Math.Min(255, codes.Count - start);
				writer.Write((byte)length);
				writer.Write(codes.GetRange(start, length).ToArray());
			}
			writer.Write(new byte[] { 0, 0x3B });
			writer.Flush();
		}
	}

	/// <summary>
	/// The picture formats that BarcodeGenerator.Save writes.
	/// </summary>
	public sealed class BarCodeImageFormat
	{
		public static readonly BarCodeImageFormat Png = new BarCodeImageFormat();
		public static readonly BarCodeImageFormat Jpeg = new BarCodeImageFormat();
		public static readonly BarCodeImageFormat Gif = new BarCodeImageFormat();

		private BarCodeImageFormat()
		{
		}
	}

	public class BaseEncodeType
	{
		internal BaseEncodeType(string typeName)
		{
			TypeName = typeName;
		}

		public string TypeName { get; private set; }

		public override string ToString()
		{
			return TypeName;
		}
	}

	public static class EncodeTypes
	{
		public static readonly BaseEncodeType QR = new BaseEncodeType("QR");
	}

	public class BaseGenerationParameters
	{
		public CaptionParameters CaptionBelow { get; } = new CaptionParameters();

		public BarcodeParameters Barcode { get; } = new BarcodeParameters();
	}

	/// <summary>
	/// No caption is drawn; Visible is kept for callers that turn it off.
	/// </summary>
	public class CaptionParameters
	{
		public bool Visible { get; set; }
	}

	public class BarcodeParameters
	{
		/// <summary>
		/// The width of one module (the smallest bar or square); 0.01 inch unless set.
		/// </summary>
		public Unit XDimension { get; } = new Unit { Inches = 0.01f };
	}

	public class Unit
	{
		public float Inches { get; set; }

		public float Pixels
		{
			get { return Inches * 96f; }
			set { Inches = value / 96f; }
		}
	}
}
