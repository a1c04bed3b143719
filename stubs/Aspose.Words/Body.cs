// Stand-in for Aspose.Words (not served): the main text of a section, its block elements before its section properties.
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class Body
	{
		private readonly Section section;

		internal Body(Section section)
		{
			this.section = section;
		}

		// A section always holds a paragraph, as in the library: an empty one gets an empty paragraph.
		public Node FirstChild
		{
			get
			{
				OpenXmlElement first = section.Content.FirstOrDefault();
				if (first == null)
				{
					first = new W.Paragraph();
					section.Properties.InsertBeforeSelf(first);
				}
				return Node.ForBlock(first);
			}
		}

		public Node InsertBefore(Node newChild, Node refChild)
		{
			refChild.Element.InsertBeforeSelf(newChild.Element);
			return newChild;
		}
	}
}
