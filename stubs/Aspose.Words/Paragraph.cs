// Stand-in for Aspose.Words (not served): one paragraph of a story.
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class Paragraph : Node
	{
		// Shapes appended while the paragraph is in no part yet; their drawings are written once it is placed.
		private readonly List<Drawing.Shape> pendingShapes = new List<Drawing.Shape>();

		internal Paragraph(W.Paragraph element)
		{
			ParagraphElement = element;
		}

		// A new, empty paragraph of the document, to be inserted or appended.
		public Paragraph(Document doc) : this(new W.Paragraph())
		{
		}

		internal W.Paragraph ParagraphElement { get; private set; }

		internal override OpenXmlElement Element
		{
			get { return ParagraphElement; }
		}

		public override NodeType NodeType
		{
			get { return NodeType.Paragraph; }
		}

		// A shape goes in as a run at the paragraph's end.
		public Node AppendChild(Node newChild)
		{
			if (newChild is Drawing.Shape shape)
			{
				W.Run run = new W.Run();
				ParagraphElement.AppendChild(run);
				if (ParagraphElement.Ancestors<OpenXmlPartRootElement>().Any())
					shape.Attach(run);
				else
					pendingShapes.Add(shape);
				return shape;
			}
			ParagraphElement.AppendChild(newChild.Element);
			return newChild;
		}

		public override Node Clone(bool isCloneChildren)
		{
			Paragraph copy = new Paragraph((W.Paragraph)ParagraphElement.CloneNode(isCloneChildren));
			if (isCloneChildren)
				copy.pendingShapes.AddRange(pendingShapes.Select(shape => (Drawing.Shape)shape.Clone(true)));
			return copy;
		}

		// Writes the drawings of the shapes appended before the paragraph was placed in a part, into the runs
		// left for them, in order.
		internal void Placed()
		{
			List<W.Run> empty = ParagraphElement.Elements<W.Run>().Where(run => !run.HasChildren).ToList();
			for (int i = 0; i < pendingShapes.Count && i < empty.Count; i++)
				pendingShapes[i].Attach(empty[empty.Count - pendingShapes.Count + i]);
			pendingShapes.Clear();
		}
	}
}
