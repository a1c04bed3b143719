// Stand-in for Aspose.Words (not served): a node of a document tree, held by the OpenXml element it stands for.
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public abstract class Node
	{
		public abstract NodeType NodeType { get; }

		internal abstract OpenXmlElement Element { get; }

		// A copy that belongs to no parent; children are copied only when asked.
		public abstract Node Clone(bool isCloneChildren);

		// The node that stands for a block element of a story.
		internal static Node ForBlock(OpenXmlElement element)
		{
			if (element is W.Paragraph paragraph)
				return new Paragraph(paragraph);
			if (element is W.SdtBlock sdt)
				return new Markup.StructuredDocumentTag(sdt);
			return new BlockNode(element);
		}

		private sealed class BlockNode : Node
		{
			private readonly OpenXmlElement element;

			public BlockNode(OpenXmlElement element)
			{
				this.element = element;
			}

			public override NodeType NodeType
			{
				get { return element is W.Table ? NodeType.Table : NodeType.Any; }
			}

			internal override OpenXmlElement Element
			{
				get { return element; }
			}

			public override Node Clone(bool isCloneChildren)
			{
				return new BlockNode(isCloneChildren ? element.CloneNode(true) : element.CloneNode(false));
			}
		}
	}
}
