// Stand-in for Aspose.Pdf (not served): the pages of a document, numbered from 1.
using System.Collections;
using System.Collections.Generic;
using PdfSharp.Pdf;

namespace Aspose.Pdf
{
	public class PageCollection : IEnumerable<Page>
	{
		private readonly Document document;
		private readonly Dictionary<PdfPage, Page> pages = new Dictionary<PdfPage, Page>();

		internal PageCollection(Document document)
		{
			this.document = document;
		}

		public int Count
		{
			get { return document.PdfDocument.PageCount; }
		}

		public Page this[int number]
		{
			get { return Wrap(document.PdfDocument.Pages[number - 1]); }
		}

		public Page Add()
		{
			return Wrap(document.PdfDocument.AddPage());
		}

		/// <summary>
		/// This takes a zero-based index and passes it straight to PDFsharp's InsertPage, while
		/// Aspose.Pdf's public Insert takes a page number counted from 1.
		/// </summary>
		internal Page Insert(int index)
		{
			return Wrap(document.PdfDocument.InsertPage(index));
		}

		private Page Wrap(PdfPage pdfPage)
		{
			Page page;
			if (!pages.TryGetValue(pdfPage, out page))
			{
				page = new Page(document, pdfPage);
				pages[pdfPage] = page;
			}
			return page;
		}

		public void Accept(Text.TextAbsorber absorber)
		{
			absorber.Visit(document, System.Linq.Enumerable.Range(1, Count));
		}

		public IEnumerator<Page> GetEnumerator()
		{
			var all = new List<Page>();
			for (int i = 1; i <= Count; i++)
				all.Add(this[i]);
			return all.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
