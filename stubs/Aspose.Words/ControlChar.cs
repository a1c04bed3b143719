// Stand-in for Aspose.Words (not served): the control characters that stand for breaks in document text.
namespace Aspose.Words
{
	public static class ControlChar
	{
		public const string LineBreak = "\v";
		public const char LineBreakChar = '\v';
	}
}
