// Stand-in for Aspose.Words (not served): the bookmarks of a document, in the order they stand in it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class BookmarkCollection : IEnumerable<Bookmark>
	{
		private readonly List<Bookmark> bookmarks = new List<Bookmark>();

		internal BookmarkCollection(Document document)
		{
			foreach (OpenXmlElement story in document.Stories)
				foreach (W.BookmarkStart start in story.Descendants<W.BookmarkStart>())
					bookmarks.Add(new Bookmark(start, story));
		}

		public int Count
		{
			get { return bookmarks.Count; }
		}

		public Bookmark this[int index]
		{
			get { return bookmarks[index]; }
		}

		// The first bookmark of that name, or null when the document has none; names match without case.
		public Bookmark this[string bookmarkName]
		{
			get { return bookmarks.FirstOrDefault(entry => string.Equals(entry.Name, bookmarkName, System.StringComparison.OrdinalIgnoreCase)); }
		}

		public IEnumerator<Bookmark> GetEnumerator()
		{
			return bookmarks.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
