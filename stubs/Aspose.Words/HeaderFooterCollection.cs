// Stand-in for Aspose.Words (not served): the headers and footers that a section refers to.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class HeaderFooterCollection : IEnumerable<HeaderFooter>
	{
		private readonly List<HeaderFooter> headersFooters = new List<HeaderFooter>();
		private readonly Document document;
		private readonly W.SectionProperties properties;

		internal HeaderFooterCollection(Document document, W.SectionProperties properties)
		{
			this.document = document;
			this.properties = properties;
			MainDocumentPart main = document.Word.MainDocumentPart;
			foreach (W.HeaderReference reference in properties.Elements<W.HeaderReference>())
				if (reference.Id != null && main.GetPartById(reference.Id.Value) is HeaderPart part && part.Header != null)
					headersFooters.Add(new HeaderFooter(part, part.Header, Kind(reference.Type?.Value, true)));
			foreach (W.FooterReference reference in properties.Elements<W.FooterReference>())
				if (reference.Id != null && main.GetPartById(reference.Id.Value) is FooterPart part && part.Footer != null)
					headersFooters.Add(new HeaderFooter(part, part.Footer, Kind(reference.Type?.Value, false)));
		}

		private static HeaderFooterType Kind(W.HeaderFooterValues? type, bool header)
		{
			if (type == W.HeaderFooterValues.First)
				return header ? HeaderFooterType.HeaderFirst : HeaderFooterType.FooterFirst;
			if (type == W.HeaderFooterValues.Even)
				return header ? HeaderFooterType.HeaderEven : HeaderFooterType.FooterEven;
			return header ? HeaderFooterType.HeaderPrimary : HeaderFooterType.FooterPrimary;
		}

		// The section's header or footer of that kind, or null when it has none of its own.
		public HeaderFooter this[HeaderFooterType headerFooterType]
		{
			get { return headersFooters.FirstOrDefault(entry => entry.HeaderFooterType == headerFooterType); }
		}

		// Makes the section refer to the header or footer, in place of one of the same kind it had.
		public void Add(HeaderFooter headerFooter)
		{
			MainDocumentPart main = document.Word.MainDocumentPart;
			string id = main.GetIdOfPart(headerFooter.Part);
			W.HeaderFooterValues type = headerFooter.HeaderFooterType == HeaderFooterType.HeaderFirst || headerFooter.HeaderFooterType == HeaderFooterType.FooterFirst ? W.HeaderFooterValues.First
				: headerFooter.HeaderFooterType == HeaderFooterType.HeaderEven || headerFooter.HeaderFooterType == HeaderFooterType.FooterEven ? W.HeaderFooterValues.Even : W.HeaderFooterValues.Default;
			if (headerFooter.IsHeader)
			{
				foreach (W.HeaderReference old in properties.Elements<W.HeaderReference>().Where(entry => entry.Type?.Value == type || (entry.Type == null && type == W.HeaderFooterValues.Default)).ToList())
					old.Remove();
				properties.PrependChild(new W.HeaderReference { Type = type, Id = id });
			}
			else
			{
				foreach (W.FooterReference old in properties.Elements<W.FooterReference>().Where(entry => entry.Type?.Value == type || (entry.Type == null && type == W.HeaderFooterValues.Default)).ToList())
					old.Remove();
				// Footer references follow the header references.
				OpenXmlElement lastHeader = properties.Elements<W.HeaderReference>().LastOrDefault();
				W.FooterReference reference = new W.FooterReference { Type = type, Id = id };
				if (lastHeader != null)
					lastHeader.InsertAfterSelf(reference);
				else
					properties.PrependChild(reference);
			}
			headersFooters.RemoveAll(entry => entry.HeaderFooterType == headerFooter.HeaderFooterType);
			headersFooters.Add(headerFooter);
		}

		public int Count
		{
			get { return headersFooters.Count; }
		}

		public IEnumerator<HeaderFooter> GetEnumerator()
		{
			return headersFooters.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
