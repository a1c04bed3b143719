/*
 * Lets a flow build text piece by piece: a StringBuilderData holds a queue of element objects, the
 * Append methods add elements, and the To... methods render them as plain text or HTML. Each
 * element class renders itself two ways, OutputString for plain text and OutputHTMLString for
 * HTML. A builder from CreateStringBuilderFileBased also owns a temporary file: once more than 100
 * elements are queued, or on Flush, Save or output, the queue is rendered and appended to that
 * file, so output in that mode is the file's contents. Output with reset empties the queue (and
 * deletes the file in file mode), while output without reset keeps the content for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.StepImplementations;
using System.IO;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Data.DataTypes;
using System.Collections;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [AutoRegisterMethodsOnClass(true, "Data", "Text", "Builder")]
    [EmbeddedElement()]
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    public static class StringBuilderSteps
    {
        #region Create/Close Builder
        public static StringBuilderData CreateStringBuilder()
        {
            return new StringBuilderData();
        }

        /// <summary>
        /// Creates the folder if needed and names the file with a new Guid; AssumeHtml is set, so
        /// flushed content is the HTML rendering, and that is what both ToText and ToHTMLText
        /// return for this builder.
        /// </summary>
        public static StringBuilderData CreateStringBuilderFileBased(string tempDirectoryName = @"c:\temp")
        {
            if (!Directory.Exists(tempDirectoryName))
                Directory.CreateDirectory(tempDirectoryName);
            return new StringBuilderData() { TempFileName = Path.Combine(tempDirectoryName, Guid.NewGuid().ToString() + ".txt"), AssumeHtml = true };
        }

        /// <summary>
        /// Writes any queued elements to the temp file; for an in-memory builder Flush does
        /// nothing.
        /// </summary>
        public static void CloseStringBuilder([PropertyClassification("String Builder", 0)] StringBuilderData data)
        {
            data.Flush();
        }
        #endregion

        #region Append Text
        /// <summary>
        /// Null text is stored as an empty string, here and in the other text appends.
        /// </summary>
        public static void AppendText([PropertyClassification("String Builder", 0)] StringBuilderData data, string textToAdd)
        {
            if (textToAdd == null)
                textToAdd = "";
            data.AddElement(new StringBuilderString() { Value = textToAdd });
        }

        public static void AppendTextWithPadding([PropertyClassification("String Builder", 0)] StringBuilderData data, string textToAdd, int size)
        {
            if (textToAdd == null)
                textToAdd = "";
            // PadRight only lengthens, e.g. "ab" with size 5 becomes "ab   ", while text already
            // at or past size is kept whole; a negative size throws.
            textToAdd = textToAdd.PadRight(size, ' ');
            data.AddElement(new StringBuilderString() { Value = textToAdd });
        }

        public static void AppendLine([PropertyClassification("String Builder", 0)] StringBuilderData data, string lineToAdd)
        {
            if (lineToAdd == null)
                lineToAdd = "";
            data.AddElement(new StringBuilderString() { Value = lineToAdd, LineFeedAfter = true });
        }
        public static void AppendTextList([PropertyClassification("String Builder", 0)] StringBuilderData data, string[] list, bool onePerLine = true, string separator="", string htmlSeparatorStart ="<li>", string htmlSeparatorEnd="</li>")
        {
            // A null or empty list adds no element.
            if (list == null || list.Length == 0)
                return;
            data.AddElement(new StringBuilderStringList() { HtmlBeginTag = htmlSeparatorStart, HtmlEndTag = htmlSeparatorEnd, List = list, OnePerLine = onePerLine, PutBetweenEach = separator });
        }

        /// <summary>
        /// Url and name are stored as given; newLine chooses a line break after the element.
        /// </summary>
        public static void AppendURL([PropertyClassification("String Builder", 0)] StringBuilderData data, string url, string name, bool newLine = false)
        {
            data.AddElement(new StringBuilderURL() { AppendLine = newLine, Name = name, Url = url });
        }

        public static void AppendHTMLText([PropertyClassification("String Builder", 0)] StringBuilderData data, string textToAdd)
        {
            if (textToAdd == null)
                textToAdd = "";
            data.AddElement(new StringBuilderString() { Value = textToAdd, EmbeddedHtmlTags = true });
        }

        public static void AppendHTMLLine([PropertyClassification("String Builder", 0)] StringBuilderData data, string lineToAdd)
        {
            if (lineToAdd == null)
                lineToAdd = "";
            data.AddElement(new StringBuilderString() { Value = lineToAdd, LineFeedAfter = true, EmbeddedHtmlTags = true });
        }

        public static void AppendHTMLLineWithTags([PropertyClassification("String Builder", 0)] StringBuilderData data, string textToAdd, string beginTag, string endTag)
        {
            if (textToAdd == null)
                textToAdd = "";
            if (beginTag == null)
                beginTag = "";
            if (endTag == null)
                endTag = "";
            data.AddElement(new StringBuilderStringWithLeadingAndTrailingTags() { Value = textToAdd, LineFeedAfter = true, EmbeddedHtmlTags = true, LeadingTag = beginTag, TrailingTag = endTag });
        }

        public static void AppendHTMLTag([PropertyClassification("String Builder", 0)] StringBuilderData data, string tag)
        {
            if (tag == null)
                tag = "";
            data.AddElement(new StringBuilderHTMLTag() { Tag = tag});
        }

        /// <summary>
        /// Counts below 1 are raised to 1, so a call always adds at least one blank line.
        /// </summary>
        public static void AppendBlankLines([PropertyClassification("String Builder", 0)] StringBuilderData data, int lineCount)
        {
            if (lineCount < 1)
                lineCount = 1;
            data.AddElement(new StringBuilderLine() { LineCount = lineCount });
        }
        /// <summary>
        /// Same clamping as AppendBlankLines; the tag defaults to "&lt;br/&gt;" and a null tag is
        /// stored as empty.
        /// </summary>
        public static void AppendHTMLLines([PropertyClassification("String Builder", 0)] StringBuilderData data, int lineCount, string tag="<br/>")
        {
            if (lineCount < 1)
                lineCount = 1;
            if (tag == null)
                tag = "";
            data.AddElement(new StringBuilderLine() { LineCount = lineCount, HtmlTag = tag });
        }
        #endregion

        #region Append Special Data

        public static void AppendImage([PropertyClassification("String Builder", 0)] StringBuilderData data, FileData image, string altName)
        {
            // A null image adds nothing.
            if (image == null)
                return;
            data.AddElement(new StringBuilderImage() { Image = image, AlternateName = altName });
        }

        #endregion

        #region Output
        /// <summary>
        /// resetData defaults to true, so a plain call empties the builder; pass false to output
        /// the same content again later.
        /// </summary>
        public static string ToText([PropertyClassification("String Builder", 0)] StringBuilderData data, bool resetData = true)
        {
            return data.OutputString(resetData);
        }
        public static string ToTextWithoutLineBreaks([PropertyClassification("String Builder", 0)] StringBuilderData data, bool resetData = true)
        {
            // Only the platform's Environment.NewLine sequence is removed; other line-break
            // characters in the text stay.
            return data.OutputString(resetData).Replace(Environment.NewLine,"");
        }
        public static string ToHTMLText([PropertyClassification("String Builder", 0)] StringBuilderData data, bool resetData = true)
        {
            return data.OutputHTMLString(resetData);
        }
        #endregion

    }

    [TorveNor.Design.ConfigurationStorage.Attributes.Writable()]
    public class StringBuilderData : IWritable
    {
        /// <summary>
        /// Pending elements in insertion order; it is not a WritableValue field, so Save and Read
        /// carry it under the "strings" key.
        /// </summary>
        Queue<StringBuilderElementData> elements = new Queue<StringBuilderElementData>();

        [WritableValue()]
        string tempFileName;

        [WritableValue()]
        bool assumeHTML;

        public string TempFileName
        {
            get
            {
                return tempFileName;
            }
            set
            {
                tempFileName = value;
            }
        }

        public bool AssumeHtml
        {
            get
            {
                return assumeHTML;
            }
            set
            {
                assumeHTML = value;
            }
        }

        public void AddElement(StringBuilderElementData element)
        {
            elements.Enqueue(element);
            // In file mode the queue is held to at most 100 elements by writing it out once the
            // 101st arrives; in-memory builders keep every element.
            if (!string.IsNullOrEmpty(TempFileName) && elements.Count > 100)
            {
                this.Flush();
            }
        }

        /// <summary>
        /// In file mode the file holds the rendering chosen by AssumeHtml, so this returns the same
        /// text as OutputHTMLString; Reset deletes the file, otherwise later flushes keep appending
        /// to it.
        /// </summary>
        public string OutputString(bool Reset = true)
        {
            if (!string.IsNullOrEmpty(TempFileName))
            {
                this.Flush();
                var output = File.ReadAllText(TempFileName);

                if (Reset)
                {
                    File.Delete(TempFileName);
                }
                return output;
            }
            else
            {
                return OutputStringInternal(Reset);
            }
        }

        private string OutputStringInternal(bool Reset)
        {
            StringBuilder sb = new StringBuilder();
            // Without reset a copy of the queue is rendered and the elements stay for later
            // output; with reset each element is dequeued as it is written and null entries are
            // skipped, leaving the builder empty.
            if (!Reset)
            {
                Array.ForEach(elements.ToArray(), e => e.OutputString(sb));
            }
            else
            {
                while (elements.Count > 0)
                {
                    var el = elements.Dequeue();
                    if (el != null)
                    {
                        el.OutputString(sb);
                    }
                }
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Same file handling as OutputString; only the in-memory path differs, by rendering each
        /// element's HTML form.
        /// </summary>
        public string OutputHTMLString(bool Reset = true)
        {
            if (!string.IsNullOrEmpty(TempFileName))
            {
                this.Flush();
                var output = File.ReadAllText(TempFileName);
                if (Reset)
                {
                    File.Delete(TempFileName);
                }
                return output;
            }
            else
            {
                return OutputHtmlStringInternal(Reset);
            }
        }

        private string OutputHtmlStringInternal(bool Reset)
        {
            StringBuilder sb = new StringBuilder();
            if (!Reset)
            {
                Array.ForEach(elements.ToArray(), e => e.OutputHTMLString(sb));
            }
            else
            {
                while (elements.Count > 0)
                {
                    var el = elements.Dequeue();
                    if (el != null)
                    {
                        el.OutputHTMLString(sb);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Loaded elements are appended after any already queued rather than replacing them.
        /// </summary>
        public void Read(ReadStream stream)
        {
            if (stream.ContainsValue("strings"))
            {
                var arr = stream.GetValue<StringBuilderElementData[]>("strings");
                if (arr != null)
                {
                    foreach (var el in arr)
                    {
                        elements.Enqueue(el);
                    }
                }
            }
        }

        public void Save(WriteStream stream)
        {
            // Flushing first means a file-based builder saves an empty element list, its content
            // living in the temp file, while an in-memory builder saves every pending element.
            Flush();
            stream.Add("strings", this.elements.ToArray());
        }

        public void Flush()
        {
            if (!string.IsNullOrEmpty(TempFileName))
            {
                // The rendering is fixed by assumeHTML at flush time, and rendering with reset
                // empties the queue so no element is written to the file twice.
                if (assumeHTML)
                {
                    File.AppendAllText(TempFileName, OutputHtmlStringInternal(true));

                }
                else
                {
                    File.AppendAllText(TempFileName, OutputStringInternal(true));
                }
            }
        }
    }

    /// <summary>
    /// Base for one queued piece of output; each subclass appends its plain and HTML forms to the
    /// shared StringBuilder.
    /// </summary>
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable()]
    public abstract class StringBuilderElementData
    {
        public abstract void OutputString(StringBuilder sb);
        public abstract void OutputHTMLString(StringBuilder sb);
    }
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable()]
    public class StringBuilderURL : StringBuilderElementData
    {        
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue()]
        string name;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue()]
        string url;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue()]
        bool appendLine;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }
        
        public bool AppendLine
        {
            get
            {
                return appendLine;
            }
            set
            {
                appendLine = value;
            }
        }

        public override void OutputString(StringBuilder sb)
        {
            // Plain output shows only the address, without the name.
            sb.Append(url);
            if (appendLine)
                sb.AppendLine();
        }

        public override void OutputHTMLString(StringBuilder sb)
        {
            // HTML output is an anchor whose link and text are inserted as given.
            sb.Append($"<a href=\"{url}\">{name}</a>");
            if (appendLine)
                sb.AppendLine();
        }

    }

    [TorveNor.Design.ConfigurationStorage.Attributes.Writable()]
    public class StringBuilderString : StringBuilderElementData
    {
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue()]
        protected string value;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue()]
        protected bool embeddedHTMLTags = false;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue()]
        protected bool lineFeedAfter = false;

        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        public bool EmbeddedHtmlTags
        {
            get
            {
                return embeddedHTMLTags;
            }
            set
            {
                embeddedHTMLTags = value;
            }
        }

        public bool LineFeedAfter
        {
            get
            {
                return lineFeedAfter;
            }
            set
            {
                lineFeedAfter = value;
            }
        }

        public override void OutputString(StringBuilder sb)
        {
            if (lineFeedAfter)
            {
                // Only entries with a line break after them pass through StringUtils.GetAsciiText
                // when marked as holding HTML; entries without a break are appended as stored.
                sb.AppendLine(embeddedHTMLTags ? StringUtils.GetAsciiText(value, false, true, false) : value);
            }
            else
            {
                sb.Append(value);
            }
        }
        public override void OutputHTMLString(StringBuilder sb)
        {
            if (lineFeedAfter)
            {
                // HTML output keeps the value unchanged, tags included.
                sb.AppendLine(value);
            }
            else
            {
                sb.Append(value);
            }
        }
    }
    /// <summary>
    /// Line entry whose HTML form is wrapped between a leading and a trailing tag; its plain form
    /// ignores both tags.
    /// </summary>
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable()]
    public class StringBuilderStringWithLeadingAndTrailingTags : StringBuilderString
    {
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue()]
        string leadingTag;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue()]
        string trailingTag;

        public string TrailingTag
        {
            get
            {
                return trailingTag;
            }
            set
            {
                trailingTag = value;
            }
        }

        public string LeadingTag
        {
            get
            {
                return leadingTag;
            }
            set
            {
                leadingTag = value;
            }
        }

        public override void OutputString(StringBuilder sb)
        {
            if (lineFeedAfter)
            {
                sb.AppendLine(embeddedHTMLTags ? StringUtils.GetAsciiText(value, false, true, false) : value);
            }
            else
            {
                sb.Append(value);
            }
        }
        public override void OutputHTMLString(StringBuilder sb)
        {
            if (lineFeedAfter)
            {
                // E.g. tags "<b>" and "</b>" around "Hi" give "<b>Hi</b>", followed by a line
                // break when lineFeedAfter is set.
                sb.AppendLine(leadingTag + value + trailingTag);
            }
            else
            {
                sb.Append(leadingTag + value + trailingTag);
            }
        }
    }

    /// <summary>
    /// Raw markup that appears only in HTML output.
    /// </summary>
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable()]
    public class StringBuilderHTMLTag : StringBuilderElementData
    {
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue()]
        string tag;

        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }
        /// <summary>
        /// Plain-text output drops the tag entirely.
        /// </summary>
        public override void OutputString(StringBuilder sb)
        {    
        }

        public override void OutputHTMLString(StringBuilder sb)
        {
            sb.Append(tag);
        }
    }
}
