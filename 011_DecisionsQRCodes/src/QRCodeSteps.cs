namespace Decisions.QRCodes
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    using Aspose.BarCode.BarCodeRecognition;
    using Aspose.BarCode.Generation;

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
            // Caption is hidden so the image holds only the code, with each module drawn 0.75 inch
            // wide.
            Bitmap image = barcodeGenerator.GenerateBarCodeImage();
            using (MemoryStream ms = new MemoryStream())
            {
                ImageFormat imageFormat = null;

                if (format == ImageFormatTypes.JPG)
                {
                    imageFormat = ImageFormat.Jpeg;
                }
                else if (format == ImageFormatTypes.PNG)
                {
                    imageFormat = ImageFormat.Png;
                }
                else if (format == ImageFormatTypes.GIF)
                {
                    imageFormat = ImageFormat.Gif;
                }

                // Every enum member maps to a format above; a new member without a branch would
                // pass a null format here.
                image.Save(ms, imageFormat);

                return ms.ToArray();
            }
        }

        public static bool DoesImageHaveQRCode(byte[] data)
        {
            bool retVal = false;

            try
            {
                ImageConverter converter = new ImageConverter();
                using BarCodeReader reader = new BarCodeReader((Bitmap) converter.ConvertFrom(data), DecodeType.QR);
                // This first read's result is discarded; only the second read decides the answer.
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
                // Unreadable or non-image bytes count as "no QR code" rather than failing the
                // step.
                return false;
            }

            return retVal;
        }

        public static string GetQRValue(byte[] data)
        {
            string qrValue = string.Empty;

            ImageConverter converter = new ImageConverter();
            // Conversion sits outside the try, so invalid image bytes throw here instead of
            // returning empty.
            Bitmap img = (Bitmap) converter.ConvertFrom(data);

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
                // Recognition failure and an image with no code both return an empty string.
                qrValue = string.Empty;
            }

            return qrValue;
        }
    }
}
