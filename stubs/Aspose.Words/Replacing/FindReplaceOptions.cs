// Stand-in for Aspose.Words (not served): the options of a find/replace over a range.
namespace Aspose.Words.Replacing
{
	public class FindReplaceOptions
	{
		public bool MatchCase { get; set; }

		public IReplacingCallback ReplacingCallback { get; set; }
	}
}
