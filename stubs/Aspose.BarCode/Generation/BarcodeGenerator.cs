// Stand-in for Aspose.BarCode (not served): draws a QR code of CodeText with QRCoder, each module
// XDimension wide at 96 dots per inch, without caption.
using System;
using System.Drawing;
using System.IO;
using QRCoder;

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

		public Bitmap GenerateBarCodeImage()
		{
			if (EncodeType != EncodeTypes.QR)
			{
				throw new NotSupportedException("Only QR codes can be generated: " + EncodeType);
			}
			int pixelsPerModule = Math.Max(1, (int)Math.Round(Parameters.Barcode.XDimension.Inches * DPI));
			using (QRCodeGenerator generator = new QRCodeGenerator())
			using (QRCodeData data = generator.CreateQrCode(CodeText ?? string.Empty, QRCodeGenerator.ECCLevel.L))
			{
				byte[] png = new PngByteQRCode(data).GetGraphic(pixelsPerModule);
				using (MemoryStream stream = new MemoryStream(png))
				using (Bitmap decoded = new Bitmap(stream))
				{
					return new Bitmap(decoded);
				}
			}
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
