/*
 * Exposes the string builder as flow steps: one step creates an in-memory or temp-file-backed
 * StringBuilderData, the Append steps each queue one typed element on it, and the To steps render
 * the queue as text or HTML. Most Append steps first turn a null text or tag into an empty string,
 * so the elements they create never hold null for those values. The builder is passed from step to
 * step, and its state persists until a To step with reset, or a flush in file mode, empties it.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections.Generic;
using System.IO;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// The standard string operations 
    /// </summary>
    [EmbeddedElement]
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "Text", "String Builder")]
    public static class StringBuilderSteps
    {
        public static StringBuilderData CreateStringBuilder()
        {
            return new StringBuilderData();
        }
        /// <summary>
        /// A string builder that uses HTML and writes to temp files to avoid memory issues,
        /// caution----the entire HTML contents must be consumed in a Start or before any End
        /// is output. This is best used to build an email with a Communications Send Data step
        /// having the Prebuilt Message type.
        /// </summary>
        /// <returns>An File Based, HTML String Builder</returns>
        public static StringBuilderData CreateStringBuilderFileBased(string tempDirectoryName = @"c:\temp")
        {
            // The folder is created on demand; the file itself is not created here and first
            // appears when Flush appends to it.
            if (!System.IO.Directory.Exists(tempDirectoryName))
            {
                System.IO.Directory.CreateDirectory(tempDirectoryName);
            }
            // AssumeHtml is set, so the HTML path is used to flush to this file.
            return new StringBuilderData() { TempFileName = Path.Combine(tempDirectoryName, System.Guid.NewGuid().ToString() + ".txt"), AssumeHtml = true};
        }

        /// <summary>
        /// In file mode this writes the still-queued elements to the temp file; for an in-memory
        /// builder Flush does nothing.
        /// </summary>
        public static void CloseStringBuilder([PropertyClassification("String Builder", 0)] StringBuilderData data)
        {
            data.Flush();
        }
        public static void AppendText([PropertyClassification("String Builder", 0)] StringBuilderData data, string textToAdd)
        {
            if (textToAdd == null)
            {
                textToAdd = "";
            }
            data.AddElement(new StringBuilderString() { Value = textToAdd });
        }

        /// <summary>
        /// Pads on the right with spaces, so "ab" with size 5 becomes "ab   "; a size at or below
        /// the length leaves the text unchanged, and a negative size makes PadRight throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void AppendTextWithPadding([PropertyClassification("String Builder", 0)] StringBuilderData data, string textToAdd, int size)
        {
            if (textToAdd == null)
            {
                textToAdd = "";
            }
            textToAdd = textToAdd.PadRight(size, ' ');
            data.AddElement(new StringBuilderString() { Value = textToAdd });
        }

        public static void AppendLine([PropertyClassification("String Builder", 0)] StringBuilderData data, string lineToAdd)
        {
            if (lineToAdd == null)
            {
                lineToAdd = "";
            }
            data.AddElement(new StringBuilderString() { Value = lineToAdd, LineFeedAfter = true });
        }

        /// <summary>
        /// An empty or null list adds no element at all, so it produces neither the separator nor
        /// the trailing newline.
        /// </summary>
        public static void AppendTextList([PropertyClassification("String Builder", 0)] StringBuilderData data, string[] list, bool onePerLine=true, string separator="", string htmlSeparatorStart= "<li>", string htmlSeparatorEnd= "</li>")
        {
            if (list == null || list.Length == 0)
            {
                return;
            }
            data.AddElement(new StringBuilderStringList() { HtmlBeginTag=htmlSeparatorStart, HtmlEndTag=htmlSeparatorEnd, List = list, OnePerLine=onePerLine, PutBetweenEach= separator});
        }

        /// <summary>
        /// Url and name are stored as given, with no null replacement, unlike the text steps.
        /// </summary>
        public static void AppendURL([PropertyClassification("String Builder", 0)] StringBuilderData data, string url, string name, bool newLine=false)
        {
            data.AddElement(new StringBuilderURL() { AppendLine = newLine, Name=name, Url=url });
        }

        /// <summary>
        /// Flagged as holding HTML but with no line feed, so plain text output includes the raw
        /// value with its tags.
        /// </summary>
        public static void AppendHTMLText([PropertyClassification("String Builder", 0)] StringBuilderData data, string textToAdd)
        {
            if (textToAdd == null)
            {
                textToAdd = "";
            }
            data.AddElement(new StringBuilderString() { Value = textToAdd, EmbeddedHtmlTags = true });
        }

        /// <summary>
        /// With both the line feed and the HTML flag set, plain text output passes the value
        /// through GetAsciiText.
        /// </summary>
        public static void AppendHTMLLine([PropertyClassification("String Builder", 0)] StringBuilderData data, string lineToAdd)
        {
            if (lineToAdd == null)
            {
                lineToAdd = "";
            }
            data.AddElement(new StringBuilderString() { Value = lineToAdd, LineFeedAfter = true, EmbeddedHtmlTags = true });
        }

        public static void AppendHTMLLineWithTags([PropertyClassification("String Builder", 0)] StringBuilderData data, string textToAdd, string beginTag, string endTag)
        {
            if (textToAdd == null)
            {
                textToAdd = "";
            }
            if (beginTag == null)
            {
                beginTag = "";
            }
            if (endTag == null)
            {
                endTag = "";
            }
            data.AddElement(new StringBuilderStringWithLeadingAndTrailingTags() { Value = textToAdd, LineFeedAfter = true, EmbeddedHtmlTags = true, LeadingTag = beginTag, TrailingTag=endTag });
        }

        /// <summary>
        /// The tag appears only in HTML output; plain text output skips it.
        /// </summary>
        public static void AppendHTMLTag([PropertyClassification("String Builder", 0)] StringBuilderData data, string tag)
        {
            if (tag == null)
            {
                tag = "";
            }
            data.AddElement(new StringBuilderHTMLTag() { Tag = tag });
        }

        /// <summary>
        /// Counts below 1 are raised to 1; HtmlTag stays empty, so HTML output gets a single
        /// newline.
        /// </summary>
        public static void AppendBlankLines([PropertyClassification("String Builder", 0)] StringBuilderData data, int lineCount)
        {
            if (lineCount < 1)
            {
                lineCount = 1;
            }
            data.AddElement(new StringBuilderLine() { LineCount = lineCount });
        }

        /// <summary>
        /// Plain text output gets lineCount newlines, but HTML output appends the tag only once,
        /// for example one "&lt;br/&gt;" whatever the count.
        /// </summary>
        public static void AppendHTMLLines([PropertyClassification("String Builder", 0)] StringBuilderData data, int lineCount, string tag="<br/>")
        {
            if (lineCount < 1)
            {
                lineCount = 1;
            }
            if (tag == null)
            {
                tag = "";
            }
            data.AddElement(new StringBuilderLine() { LineCount = lineCount, HtmlTag=tag });
        }

        /// <summary>
        /// A null image adds nothing, since rendering it would need its type and contents.
        /// </summary>
        public static void AppendImage([PropertyClassification("String Builder", 0)] StringBuilderData data, TorveNor.Data.DataTypes.FileData image, string altName)
        {
            if (image == null)
            {
                return;
            }
            data.AddElement(new StringBuilderImage() { Image=image, AlternateName=altName});
        }

        /// <summary>
        /// With the default reset, the builder is emptied, or in file mode the temp file is
        /// deleted, so a second call returns only content added since.
        /// </summary>
        public static string ToText([PropertyClassification("String Builder", 0)] StringBuilderData data, bool resetData = true)
        {
            return data.OutputString(resetData);
        }

        public static string ToTextWithoutLineBreaks([PropertyClassification("String Builder", 0)] StringBuilderData data, bool resetData = true)
        {
            // Removes every Environment.NewLine sequence, so "a", a newline and "b" become "ab";
            // other line break forms that differ from Environment.NewLine remain.
            return (data.OutputString(resetData).Replace(Environment.NewLine, ""));
        }


        /// <summary>
        /// In file mode the result matches ToText, since both read the same file.
        /// </summary>
        public static string ToHTMLText([PropertyClassification("String Builder", 0)] StringBuilderData data, bool resetData = true)
        {
            return data.OutputHTMLString(resetData);
        }
    }
}
