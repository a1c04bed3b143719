// Stand-in for Aspose.Pdf (not served): the encryption of a document.
namespace Aspose.Pdf
{
	public enum CryptoAlgorithm
	{
		AESx128
	}
}
