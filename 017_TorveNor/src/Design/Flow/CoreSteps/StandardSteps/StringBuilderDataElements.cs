/*
 * Collects text fragments as a queue of element objects and renders them on demand as plain text
 * or HTML, either in memory or by spilling to a temp file. Callers queue elements through
 * AddElement, and the output methods walk the queue, asking each element to append its own plain
 * or HTML form to one shared StringBuilder. When TempFileName is set, Flush renders and dequeues
 * everything into that file, with assumeHTML choosing the form, and both output methods then
 * return the file's contents. Save flushes first, so a file-backed builder persists only what is
 * still queued, which is nothing right after a flush.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Web;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [Writable]
    public class StringBuilderData : IWritable
    {
        /// <summary>
        /// Not marked WritableValue; Save and Read persist the queue by hand under the "strings"
        /// key, while the two marked fields are stored by the attribute mechanism.
        /// </summary>
        private Queue<StringBuilderElementData> elements = new Queue<StringBuilderElementData>();

        [WritableValue]
        private string tempFileName;
        /// <summary>
        /// Chooses which rendering Flush writes to the temp file; it has no effect on an in-memory
        /// builder, where the caller picks the form per call.
        /// </summary>
        [WritableValue]
        private bool assumeHTML = false;
        public string TempFileName
        {
            get { return tempFileName; }
            set { tempFileName = value; }
        }
        public bool AssumeHtml
        {
            get { return assumeHTML; }
            set { assumeHTML = value; }
        }

        /// <summary>
        /// In file mode the queue is flushed once it grows past 100 entries, so the 101st element
        /// triggers a write that empties it; in memory mode the queue grows without limit.
        /// </summary>
        public void AddElement(StringBuilderElementData element)
        {
            elements.Enqueue(element);
            if (!string.IsNullOrEmpty(TempFileName) && elements.Count > 100)
            {
                Flush();
            }
        }

        /// <summary>
        /// In file mode the text returned is whatever Flush wrote, in the form chosen by
        /// AssumeHtml, so this call and OutputHTMLString return the same contents.
        /// </summary>
        public string OutputString(bool Reset=true)
        {
            if (!string.IsNullOrEmpty(TempFileName))
            {
                this.Flush();
                // Reads the whole file, including text appended by earlier flushes; with Reset
                // false the file is kept and later flushes keep appending to it.
                string contents = File.ReadAllText(TempFileName);
                if (Reset)
                {
                    File.Delete(TempFileName);
                }
                return contents;
            }
            return OutputStringInternal(Reset);
        }

        /// <summary>
        /// Reset false renders a snapshot array and leaves the queue untouched, so the same content
        /// can be output again; Reset true dequeues as it renders, leaving the builder empty.
        /// </summary>
        private string OutputStringInternal(bool Reset)
        {
            StringBuilder sb = new StringBuilder();
            if (!Reset)
            {
                Array.ForEach(elements.ToArray(), (e) =>
                {
                    e.OutputString(sb);
                });
            } else
            {
                while (elements.Count > 0)
                {
                    StringBuilderElementData data = elements.Dequeue();
                    // when writing to a file, this dequeues elements as it writes them out,
                    // since recursion is required
                    if (data != null)
                    {
                        data.OutputString(sb);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same file handling as OutputString; only the in-memory path differs by asking each
        /// element for its HTML form.
        /// </summary>
        public string OutputHTMLString(bool Reset=true)
        {
            if (!string.IsNullOrEmpty(TempFileName))
            {
                this.Flush();
                string contents = File.ReadAllText(TempFileName);
                if (Reset)
                {
                    File.Delete(TempFileName);
                }
                return contents;
            }
            return OutputHtmlStringInternal(Reset);
        }

        private string OutputHtmlStringInternal(bool Reset)
        {
            StringBuilder sb = new StringBuilder();
            if (!Reset)
            {
                Array.ForEach(elements.ToArray(), (e) =>
                {
                    e.OutputHTMLString(sb);
                });
            } else
            {
                while (elements.Count > 0) 
                {
                    StringBuilderElementData data = elements.Dequeue();
                    // when writing to a file, this dequeues elements as it writes them out,
                    // since recursion is required
                    if (data != null)
                    {
                        data.OutputHTMLString(sb);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends the stored elements to the current queue rather than replacing it, so reading
        /// into a builder that already holds elements keeps both.
        /// </summary>
        public void Read(ReadStream stream)
        {
            if (stream.ContainsValue("strings"))
            {
                StringBuilderElementData[] elements = stream.GetValue<StringBuilderElementData[]>("strings");
                if (elements != null)
                {
                    foreach(StringBuilderElementData e in elements)
                    {
                        this.elements.Enqueue(e);
                    }
                }
            }
        }

        /// <summary>
        /// Flushing before writing keeps elements from being stored twice: in file mode they are
        /// already in the file and the queue is empty, while in memory mode Flush does nothing and
        /// every queued element is saved.
        /// </summary>
        public void Save(WriteStream stream)
        {
            Flush();
            stream.Add("strings", elements.ToArray());
        }
        public void Flush()
        {
            if (!string.IsNullOrEmpty(TempFileName))
            {
                if (assumeHTML)
                {
                    // Rendering with Reset true dequeues each element, so a given element reaches
                    // the file only once across repeated flushes.
                    File.AppendAllText(TempFileName, this.OutputHtmlStringInternal(true));
                }
                else
                {
                    File.AppendAllText(TempFileName, this.OutputStringInternal(true));
                }
            }
        }
    }

    [Writable]
    public abstract class StringBuilderElementData 
    {
        public abstract void OutputString(StringBuilder sb);
        public abstract void OutputHTMLString(StringBuilder sb);
    }

    [Writable]
    public class StringBuilderURL : StringBuilderElementData
    {
        [WritableValue]
        private string name;
        [WritableValue]
        private string url;
        [WritableValue]
        private bool appendLine;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
        public bool AppendLine
        {
            get { return appendLine; }
            set { appendLine = value; }
        }

        /// <summary>
        /// Plain text shows only the address; the display name appears only in the HTML anchor.
        /// </summary>
        public override void OutputString(StringBuilder sb)
        {
            sb.Append(url);
            if (appendLine)
            {
                sb.AppendLine();
            }
        }

        public override void OutputHTMLString(StringBuilder sb)
        {
            // Url and name are inserted without encoding, so any quotes or markup in them go into
            // the anchor as is.
            sb.Append("<a href=\"" + url + "\">" + name + "</a>");
            if (appendLine)
            {
                sb.AppendLine();
            }
        }
    }

    [Writable]
    public class StringBuilderString : StringBuilderElementData
    {
        [WritableValue]
        protected string value;
        [WritableValue]
        protected bool embeddedHTMLTags;
        [WritableValue]
        protected bool lineFeedAfter;

        public string Value
        {
            get { return value; }
            set {
                this.value = value;
            }
        }
        public bool EmbeddedHtmlTags
        {
            get { return embeddedHTMLTags; }
            set { embeddedHTMLTags = value; }
        }
        public bool LineFeedAfter
        {
            get { return lineFeedAfter; }
            set { lineFeedAfter = value; }
        }

        /// <summary>
        /// GetAsciiText is applied only when both a line feed follows and the value is flagged as
        /// holding HTML; without the line feed the value is appended unchanged even if flagged.
        /// </summary>
        public override void OutputString(StringBuilder sb)
        {
            if (lineFeedAfter)
            {
                sb.AppendLine(embeddedHTMLTags ? StringUtils.GetAsciiText(value, false, true) : value);
            }
            else
            {
                sb.Append(value);
            }
        }

        /// <summary>
        /// HTML output always uses the value as given, so a value flagged as holding HTML keeps its
        /// tags here.
        /// </summary>
        public override void OutputHTMLString(StringBuilder sb)
        {
            if (lineFeedAfter)
            {
                sb.AppendLine(value);
            }
            else
            {
                sb.Append(value);
            }
        }
    }

    [Writable]
    public class StringBuilderStringWithLeadingAndTrailingTags : StringBuilderString
    {
        [WritableValue]
        private string leadingTag;
        [WritableValue]
        private string trailingTag;
        public string TrailingTag
        {
            get { return trailingTag; }
            set { trailingTag = value; }
        }
        public string LeadingTag
        {
            get { return leadingTag; }
            set { leadingTag = value; }
        }

        /// <summary>
        /// Plain text ignores the leading and trailing tags and behaves exactly as the base string
        /// element.
        /// </summary>
        public override void OutputString(StringBuilder sb)
        {
            if (lineFeedAfter)
            {
                sb.AppendLine(embeddedHTMLTags ? StringUtils.GetAsciiText(value, false, true) : value);
            }
            else
            {
                sb.Append(value);
            }
        }

        /// <summary>
        /// Example: tags "&lt;b&gt;" and "&lt;/b&gt;" around "Hi" give "&lt;b&gt;Hi&lt;/b&gt;",
        /// followed by a newline when LineFeedAfter is set.
        /// </summary>
        public override void OutputHTMLString(StringBuilder sb)
        {
            if (lineFeedAfter)
            {
                sb.AppendLine(leadingTag + value + trailingTag);
            }
            else
            {
                sb.Append(leadingTag + value + trailingTag);
            }
        }
    }

    [Writable]
    public class StringBuilderHTMLTag : StringBuilderElementData
    {
        [WritableValue]
        private string tag;
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// A tag contributes nothing to plain text output.
        /// </summary>
        public override void OutputString(StringBuilder sb)
        {
        }

        public override void OutputHTMLString(StringBuilder sb)
        {
            sb.Append(tag);
        }
    }

    [Writable]
    public class StringBuilderLine : StringBuilderElementData
    {
        [WritableValue]
        private int lineCount = 1;
        [WritableValue]
        private string htmlTag = "";
        public int LineCount
        {
            get { return lineCount; }
            set { lineCount = value; }
        }
        public string HtmlTag
        {
            get { return htmlTag; }
            set { htmlTag = value; }
        }

        /// <summary>
        /// Plain text emits LineCount newlines, so a count of 3 adds three line breaks and a count
        /// below 1 adds none.
        /// </summary>
        public override void OutputString(StringBuilder sb)
        {
            for (int i = 0; i < lineCount; i++)
            {
                sb.AppendLine();
            }
        }

        /// <summary>
        /// HTML output ignores LineCount and appends HtmlTag once followed by one newline; with the
        /// default empty tag only the newline is added.
        /// </summary>
        public override void OutputHTMLString(StringBuilder sb)
        {
            sb.AppendLine(htmlTag);
        }
    }

    [Writable]
    public class StringBuilderImage : StringBuilderElementData
    {
        [WritableValue]
        private string altName;
        [WritableValue]
        private TorveNor.Data.DataTypes.FileData image;
        public TorveNor.Data.DataTypes.FileData Image
        {
            get { return image; }
            set { image = value; }
        }
        public string AlternateName
        {
            get { return altName; }
            set { altName = value; }
        }

        public override void OutputString(StringBuilder sb)
        {
            // do nothing...
        }       

        public override void OutputHTMLString(StringBuilder sb)
        {
            // The alt text is HTML-encoded and the image is inlined as a base64 data URI, so the
            // output needs no separate file; FileType supplies the subtype after "image/".
            sb.Append("<IMG ALT=\"").Append(System.Net.WebUtility.HtmlEncode(altName)).Append("\" SRC=\"data:image/");
            sb.Append(image.FileType);
            sb.Append(";base64,");
            sb.Append(Convert.ToBase64String(image.Contents));
            sb.Append("\">");
        }
    }

    [Writable]
    public class StringBuilderStringList : StringBuilderElementData
    {
        [WritableValue]
        private string[] list;
        [WritableValue]
        private bool onePerLine;
        [WritableValue]
        private string putBetweenEach;
        [WritableValue]
        private string htmlBeginTag;
        [WritableValue]
        private string htmlEndTag = "";
        public string[] List
        {
            get { return list; }
            set { list = value; }
        }
        public bool OnePerLine
        {
            get { return onePerLine; }
            set { onePerLine = value; }
        }
        public string PutBetweenEach
        {
            get { return putBetweenEach; }
            set { putBetweenEach = value; }
        }
        public string HtmlBeginTag
        {
            get { return htmlBeginTag; }
            set { htmlBeginTag = value; }
        }
        public string HtmlEndTag
        {
            get { return htmlEndTag; }
            set { htmlEndTag = value; }
        }

        /// <summary>
        /// Example: list {"a","b"} with separator "," and OnePerLine true gives "a," newline "b"
        /// newline; with OnePerLine false it gives "a,b" and no trailing newline.
        /// </summary>
        public override void OutputString(StringBuilder sb)
        {
            if (onePerLine)
            {
                sb.Append(String.Join(putBetweenEach + Environment.NewLine, list));
            }
            else
            {
                sb.Append(String.Join(putBetweenEach, list));
            }
            if (OnePerLine)
            {
                sb.AppendLine();
            }
        }

        public override void OutputHTMLString(StringBuilder sb)
        {
            // Each item is wrapped in the begin and end tags before joining, so with the defaults
            // supplied by AppendTextList, {"a","b"} becomes "<li>a</li><li>b</li>".
            string[] htmlList = list.Select((i) => { return htmlBeginTag + i + htmlEndTag; }).ToArray();
            if (onePerLine)
            {
                sb.Append(String.Join(putBetweenEach + Environment.NewLine, htmlList));
            }
            else
            {
                sb.Append(String.Join(putBetweenEach, htmlList));
            }
            if (OnePerLine)
            {
                sb.AppendLine();
            }
        }
    }
}
