// Stand-in for Aspose.BarCode (not served): finds the barcodes of an image with ZXing.Net.
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using ZXing;
using ZXing.Common;

namespace Aspose.BarCode.BarCodeRecognition
{
	public class BarCodeReader : IDisposable
	{
		private readonly SKBitmap image;
		private readonly BaseDecodeType decodeType;

		public BarCodeReader(SKBitmap image, BaseDecodeType decodeType)
		{
			this.image = image;
			this.decodeType = decodeType;
		}

		public BarCodeResult[] ReadBarCodes()
		{
			if (image == null)
			{
				return new BarCodeResult[0];
			}
			BarcodeReaderGeneric reader = new BarcodeReaderGeneric
			{
				AutoRotate = true,
				Options = new DecodingOptions { TryHarder = true, PossibleFormats = decodeType.Formats }
			};
			Result[] results = reader.DecodeMultiple(LuminanceOf(image));
			if (results == null)
			{
				return new BarCodeResult[0];
			}
			// CodeTypeName here is ZXing's format name, such as QR_CODE, while Aspose.BarCode
			// gives its own decode type name, such as QR.
			return results.Select(r => new BarCodeResult(r.Text, r.BarcodeFormat.ToString())).ToArray();
		}

		private static LuminanceSource LuminanceOf(SKBitmap bitmap)
		{
			using (SKBitmap bgra = bitmap.Copy(SKColorType.Bgra8888))
			{
				return new RGBLuminanceSource(bgra.Bytes, bgra.Width, bgra.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
			}
		}

		public void Dispose()
		{
		}
	}

	public class BarCodeResult
	{
		public BarCodeResult(string codeText, string codeTypeName)
		{
			CodeText = codeText;
			CodeTypeName = codeTypeName;
		}

		public string CodeText { get; private set; }

		public string CodeTypeName { get; private set; }
	}

	public class BaseDecodeType
	{
		internal BaseDecodeType(string typeName, IList<BarcodeFormat> formats)
		{
			TypeName = typeName;
			Formats = formats;
		}

		public string TypeName { get; private set; }

		/// <summary>
		/// Null: every format ZXing.Net reads.
		/// </summary>
		internal IList<BarcodeFormat> Formats { get; private set; }
	}

	public static class DecodeType
	{
		public static readonly BaseDecodeType QR = new BaseDecodeType("QR", new List<BarcodeFormat> { BarcodeFormat.QR_CODE });

		public static readonly BaseDecodeType AllSupportedTypes = new BaseDecodeType("AllSupportedTypes", null);
	}
}
