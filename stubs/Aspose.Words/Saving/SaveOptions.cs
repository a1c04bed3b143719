// Stand-in for Aspose.Words (not served): the options of saving a document in a given format.
namespace Aspose.Words.Saving
{
	public abstract class SaveOptions
	{
		public abstract SaveFormat SaveFormat { get; }
	}
}
