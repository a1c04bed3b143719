// Stand-in for Aspose.Words (not served): how styles are taken over when content of another document is imported.
namespace Aspose.Words
{
	public enum ImportFormatMode
	{
		UseDestinationStyles,
		KeepSourceFormatting
	}
}
