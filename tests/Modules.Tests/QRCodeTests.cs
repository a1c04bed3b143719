using Decisions.QRCodes;
using Xunit;

namespace Modules.Tests
{
	/// <summary>
	/// The QR Codes module's steps: a code generated in each picture format is found and read back.
	/// </summary>
	public class QRCodeTests
	{
		[Fact]
		public void AGeneratedQRCodeIsReadBack()
		{
			new QRCodesInitializer().Initialize();
			foreach (ImageFormatTypes format in new[] { ImageFormatTypes.PNG, ImageFormatTypes.GIF, ImageFormatTypes.JPG })
			{
				byte[] image = (byte[])ModuleStep.Run(ModuleStep.Method(typeof(QRCodeSteps), nameof(QRCodeSteps.GenerateQRCode)), ("value", "order 1234 / ÆØÅ"), ("format", format));

				Assert.Equal(true, ModuleStep.Run(ModuleStep.Method(typeof(QRCodeSteps), nameof(QRCodeSteps.DoesImageHaveQRCode)), ("data", image)));
				Assert.Equal("order 1234 / ÆØÅ", ModuleStep.Run(ModuleStep.Method(typeof(QRCodeSteps), nameof(QRCodeSteps.GetQRValue)), ("data", image)));
			}
			Assert.Equal(false, ModuleStep.Run(ModuleStep.Method(typeof(QRCodeSteps), nameof(QRCodeSteps.DoesImageHaveQRCode)), ("data", new byte[] { 1, 2, 3 })));
		}
	}
}
