/*
 * Static flow steps, registered under the Integration and QR Codes categories, that create QR code
 * images and read barcodes from image bytes. Aspose.BarCode does the encoding and decoding, and
 * SkiaSharp turns raw bytes into a bitmap for reading. Each method stands alone, with no shared
 * state and no required call order.
 */
namespace Decisions.QRCodes
{
    using System;
    using System.IO;

    using Aspose.BarCode.BarCodeRecognition;
    using Aspose.BarCode.Generation;

    using SkiaSharp;

    using TorveNor.Design.Flow;

    public enum ImageFormatTypes
    {
        PNG,
        GIF,
        JPG
    }

    [AutoRegisterMethodsOnClass(true, "Integration", "QR Codes")]
    public static class QRCodeSteps
    {
        /// <summary>
        /// Builds a QR code with its caption hidden and a module width of 0.75 inch, maps the enum
        /// to an Aspose image format, saves into a memory stream and returns the bytes.
        /// </summary>
        public static byte[] GenerateQRCode(string value, ImageFormatTypes format)
        {
            BarcodeGenerator barcodeGenerator = new BarcodeGenerator(EncodeTypes.QR)
            {
                CodeText = value,
                Parameters =
                {
                    CaptionBelow =
                    {
                        Visible = false
                    },
                    Barcode =
                    {
                        XDimension =
                        {
                            Inches = .75f
                        }
                    }
                }
            };
            using (MemoryStream ms = new MemoryStream())
            {
                BarCodeImageFormat imageFormat = null;

                if (format == ImageFormatTypes.JPG)
                {
                    imageFormat = BarCodeImageFormat.Jpeg;
                }
                else if (format == ImageFormatTypes.PNG)
                {
                    imageFormat = BarCodeImageFormat.Png;
                }
                else if (format == ImageFormatTypes.GIF)
                {
                    imageFormat = BarCodeImageFormat.Gif;
                }

                barcodeGenerator.Save(ms, imageFormat);

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Returns true when at least one QR code is found. Any exception, including bytes that do
        /// not decode into an image, gives false rather than being thrown.
        /// </summary>
        public static bool DoesImageHaveQRCode(byte[] data)
        {
            bool retVal = false;

            try
            {
                using BarCodeReader reader = new BarCodeReader(SKBitmap.Decode(data), DecodeType.QR);
                reader.ReadBarCodes();

                BarCodeResult[] barresults = reader.ReadBarCodes();

                if (barresults == null || barresults.Length == 0)
                {
                    retVal = false;
                }
                else
                {
                    retVal = true;
                }
            }
            catch
            {
                return false;
            }

            return retVal;
        }

        /// <summary>
        /// Reads every supported barcode type, not just QR, and returns the text of the first
        /// result. It returns an empty string when nothing is found or the reader throws.
        /// </summary>
        public static string GetQRValue(byte[] data)
        {
            string qrValue = string.Empty;

            // SKBitmap.Decode returns null for bytes that are not an image. That case throws here,
            // unlike the reader failures below, which are swallowed.
            SKBitmap img = SKBitmap.Decode(data) ?? throw new ArgumentException("The data is not an image");

            try
            {
                using BarCodeReader reader = new BarCodeReader(img, DecodeType.AllSupportedTypes);
                BarCodeResult[] barresults = reader.ReadBarCodes();

                if (barresults != null && barresults.Length > 0)
                {
                    qrValue = barresults[0].CodeText;
                }
            }
            catch
            {
                qrValue = string.Empty;
            }

            return qrValue;
        }
    }
}
