// Stand-in for Aspose.Words (not served): the sections of a document, one per section properties element of its body.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class SectionCollection : IEnumerable<Section>
	{
		private readonly List<Section> sections;

		internal SectionCollection(Document document)
		{
			W.Body body = document.Word.MainDocumentPart?.Document?.Body;
			if (body == null)
			{
				sections = new List<Section>();
				return;
			}
			List<W.SectionProperties> properties = body.Descendants<W.SectionProperties>().ToList();
			// A body without its closing section properties still makes one section.
			if (properties.Count == 0 || properties[properties.Count - 1].Parent != body)
			{
				W.SectionProperties last = new W.SectionProperties();
				body.AppendChild(last);
				properties.Add(last);
			}
			sections = properties.Select(entry => new Section(document, entry)).ToList();
		}

		public int Count
		{
			get { return sections.Count; }
		}

		public Section this[int index]
		{
			get { return sections[index]; }
		}

		public IEnumerator<Section> GetEnumerator()
		{
			return sections.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
