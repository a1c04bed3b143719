// Stand-in for Aspose.Words (not served): called for each match of a find/replace.
namespace Aspose.Words.Replacing
{
	public interface IReplacingCallback
	{
		ReplaceAction Replacing(ReplacingArgs args);
	}
}
