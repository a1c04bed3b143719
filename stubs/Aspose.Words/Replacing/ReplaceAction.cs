// Stand-in for Aspose.Words (not served): what a replacing callback asks for a match.
namespace Aspose.Words.Replacing
{
	public enum ReplaceAction
	{
		Replace,
		Skip,
		Stop
	}
}
