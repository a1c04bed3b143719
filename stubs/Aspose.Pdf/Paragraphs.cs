// Stand-in for Aspose.Pdf (not served): the flowing content of a page.
using System.Collections.ObjectModel;

namespace Aspose.Pdf
{
	public class Paragraphs : Collection<BaseParagraph>
	{
	}
}
