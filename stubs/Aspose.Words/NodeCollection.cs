// Stand-in for Aspose.Words (not served): the child elements of a story (header, footer).
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class NodeCollection
	{
		private readonly OpenXmlCompositeElement parent;

		internal NodeCollection(OpenXmlCompositeElement parent)
		{
			this.parent = parent;
		}

		public int Count
		{
			get { return parent.ChildElements.Count; }
		}

		// A header or footer part must hold a paragraph to open in Word, so an empty one stays.
		public void Clear()
		{
			parent.RemoveAllChildren();
			if (parent is W.Header || parent is W.Footer)
				parent.AppendChild(new W.Paragraph());
		}
	}
}
