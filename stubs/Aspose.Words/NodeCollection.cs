// Stand-in for Aspose.Words (not served): the child elements of a story (header, footer), or the nodes of one type in a document.
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class NodeCollection
	{
		private readonly OpenXmlCompositeElement parent;
		private readonly NodeType nodeType;
		private readonly bool isDeep;

		internal NodeCollection(OpenXmlCompositeElement parent) : this(parent, NodeType.Any, false)
		{
		}

		// The children of the given type, or with isDeep all descendants of that type.
		internal NodeCollection(OpenXmlCompositeElement parent, NodeType nodeType, bool isDeep)
		{
			this.parent = parent;
			this.nodeType = nodeType;
			this.isDeep = isDeep;
		}

		private IEnumerable<OpenXmlElement> Elements
		{
			get { return (isDeep ? parent.Descendants() : parent.ChildElements).Where(IsOfType); }
		}

		private bool IsOfType(OpenXmlElement element)
		{
			switch (nodeType)
			{
				case NodeType.Paragraph: return element is W.Paragraph;
				case NodeType.Table: return element is W.Table;
				case NodeType.Shape: return element is W.Drawing;
				case NodeType.StructuredDocumentTag: return element is W.SdtBlock || element is W.SdtRun;
				default: return true;
			}
		}

		public int Count
		{
			get { return Elements.Count(); }
		}

		// A header or footer part must hold a paragraph to open in Word, so an empty one stays.
		public void Clear()
		{
			foreach (OpenXmlElement element in Elements.ToList())
				element.Remove();
			if ((parent is W.Header || parent is W.Footer) && !parent.Elements<W.Paragraph>().Any())
				parent.AppendChild(new W.Paragraph());
		}
	}
}
