// Stand-in for Aspose.Words (not served): the whole text of a document, searched and replaced paragraph by paragraph.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Words.Replacing;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	/// <summary>
	/// Gives a whole document's text and replaces matches in it. Unlike an Aspose.Words Range, it
	/// always spans the whole document, never just one node, and a match must lie inside a single
	/// paragraph to be found.
	/// </summary>
	public class Range
	{
		private readonly Document document;

		internal Range(Document document)
		{
			this.document = document;
		}

		public BookmarkCollection Bookmarks
		{
			get { return new BookmarkCollection(document); }
		}

		public string Text
		{
			get
			{
				StringBuilder text = new StringBuilder();
				foreach (OpenXmlElement story in document.Stories)
					foreach (W.Paragraph paragraph in story.Descendants<W.Paragraph>())
					{
						foreach (OpenXmlElement element in paragraph.Descendants().Where(entry => entry.Ancestors<W.Paragraph>().First() == paragraph))
						{
							// Only text and line breaks are read, plus a '\r' after each
							// paragraph. The tabs and the cell and section marks that Aspose.Words
							// puts into Range.Text are left out here.
							if (element is W.Text run)
								text.Append(run.Text);
							else if (element is W.Break)
								text.Append(ControlChar.LineBreak);
						}
						text.Append('\r');
					}
				return text.ToString();
			}
		}

		public int Replace(string pattern, string replacement, FindReplaceOptions options)
		{
			RegexOptions regexOptions = options != null && options.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
			return Replace(new Regex(Regex.Escape(pattern), regexOptions), replacement, options);
		}

		public int Replace(Regex pattern, string replacement, FindReplaceOptions options)
		{
			IReplacingCallback callback = options?.ReplacingCallback;
			int count = 0;
			foreach (OpenXmlElement story in document.Stories.ToList())
			{
				foreach (W.Paragraph paragraph in story.Descendants<W.Paragraph>().ToList())
				{
					List<W.Text> texts = TextsOf(paragraph);
					string joined = string.Concat(texts.Select(entry => entry.Text));
					List<(Match, string)> replacements = new List<(Match, string)>();
					bool stop = false;
					foreach (Match match in pattern.Matches(joined))
					{
						if (match.Length == 0)
							continue;
						ReplacingArgs args = new ReplacingArgs(match, replacement);
						ReplaceAction action = callback == null ? ReplaceAction.Replace : callback.Replacing(args);
						if (action == ReplaceAction.Stop)
						{
							stop = true;
							break;
						}
						if (action == ReplaceAction.Replace)
							replacements.Add((match, args.Replacement));
					}
					// Spliced from the last match back, so the offsets of the earlier ones still hold.
					for (int i = replacements.Count - 1; i >= 0; i--)
						Splice(texts, replacements[i].Item1.Index, replacements[i].Item1.Length, replacements[i].Item2);
					count += replacements.Count;
					if (stop)
						return count;
				}
			}
			return count;
		}

		// The text elements that belong to the paragraph itself, not to a paragraph nested in it.
		internal static List<W.Text> TextsOf(W.Paragraph paragraph)
		{
			return paragraph.Descendants<W.Text>().Where(entry => entry.Ancestors<W.Paragraph>().First() == paragraph).ToList();
		}

		private static void Splice(List<W.Text> texts, int index, int length, string replacement)
		{
			int offset = 0;
			bool replaced = false;
			foreach (W.Text text in texts)
			{
				string value = text.Text;
				int start = offset;
				int end = offset + value.Length;
				offset = end;
				if (end <= index)
					continue;
				if (start >= index + length)
					break;
				int localStart = System.Math.Max(index - start, 0);
				int localEnd = System.Math.Min(index + length - start, value.Length);
				string kept = value.Substring(0, localStart) + (replaced ? "" : replacement) + value.Substring(localEnd);
				replaced = true;
				SetText(text, kept);
			}
		}

		// Sets the text of a run's text element, writing each line break as a break element.
		internal static void SetText(W.Text text, string value)
		{
			string[] lines = value.Split(ControlChar.LineBreakChar);
			text.Text = lines[0];
			text.Space = SpaceProcessingModeValues.Preserve;
			OpenXmlElement last = text;
			for (int i = 1; i < lines.Length; i++)
			{
				W.Break lineBreak = new W.Break();
				last.InsertAfterSelf(lineBreak);
				W.Text next = new W.Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve };
				lineBreak.InsertAfterSelf(next);
				last = next;
			}
		}
	}
}
