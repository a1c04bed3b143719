// Stand-in for Aspose.Pdf (not served): a picture placed in the page's flowing content, at its own size
// or shrunk to the width left between the margins.
using System.IO;

namespace Aspose.Pdf
{
	public class Image : BaseParagraph
	{
		public Stream ImageStream { get; set; }
	}
}
