// Stand-in for Aspose.Words (not served): a bookmark of a document, read and rewritten through its text runs.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class Bookmark
	{
		private readonly W.BookmarkStart start;
		private readonly OpenXmlElement story;

		internal Bookmark(W.BookmarkStart start, OpenXmlElement story)
		{
			this.start = start;
			this.story = story;
		}

		internal W.BookmarkStart Start
		{
			get { return start; }
		}

		public string Name
		{
			get { return start.Name?.Value; }
		}

		// The elements of the story between the bookmark's start and its end, in document order.
		private List<OpenXmlElement> Inside()
		{
			List<OpenXmlElement> inside = new List<OpenXmlElement>();
			bool open = false;
			foreach (OpenXmlElement element in story.Descendants())
			{
				if (element == start)
				{
					open = true;
					continue;
				}
				if (!open)
					continue;
				if (element is W.BookmarkEnd end && end.Id?.Value == start.Id?.Value)
					break;
				inside.Add(element);
			}
			return inside;
		}

		public string Text
		{
			get
			{
				StringBuilder text = new StringBuilder();
				foreach (OpenXmlElement element in Inside())
				{
					if (element is W.Text run)
						text.Append(run.Text);
					else if (element is W.Break)
						text.Append(ControlChar.LineBreak);
					else if (element is W.Paragraph && text.Length > 0)
						text.Append('\r');
				}
				return text.ToString();
			}
			set
			{
				List<OpenXmlElement> inside = Inside();
				List<W.Text> texts = inside.OfType<W.Text>().ToList();
				foreach (W.Break lineBreak in inside.OfType<W.Break>())
					lineBreak.Remove();
				if (texts.Count > 0)
				{
					Range.SetText(texts[0], value ?? "");
					foreach (W.Text text in texts.Skip(1))
						text.Remove();
					return;
				}
				W.Text added = new W.Text();
				W.Run run = new W.Run(added);
				if (start.Parent is W.Paragraph)
					start.InsertAfterSelf(run);
				else
				{
					W.Paragraph next = start.ElementsAfter().OfType<W.Paragraph>().FirstOrDefault() ?? start.Parent.Descendants<W.Paragraph>().FirstOrDefault();
					if (next == null)
					{
						next = new W.Paragraph();
						start.InsertAfterSelf(next);
					}
					next.PrependChild(run);
				}
				Range.SetText(added, value ?? "");
			}
		}
	}
}
