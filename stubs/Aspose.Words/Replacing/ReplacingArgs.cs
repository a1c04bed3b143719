// Stand-in for Aspose.Words (not served): the match handed to a replacing callback.
using System.Text.RegularExpressions;

namespace Aspose.Words.Replacing
{
	public class ReplacingArgs
	{
		internal ReplacingArgs(Match match, string replacement)
		{
			Match = match;
			Replacement = replacement;
		}

		public Match Match { get; private set; }

		public string Replacement { get; set; }
	}
}
