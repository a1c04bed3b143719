/*
 * Produces line breaks for a text being built: plain output appends LineCount newlines, while HTML
 * output writes the HtmlTag string once and then one newline.
 */
namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    using System.Text;
    using TorveNor.Design.ConfigurationStorage.Attributes;

    [Writable]
    public class StringBuilderLine : StringBuilderElementData
    {
        [WritableValue]
        private int lineCount = 1;

        /// <summary>
        /// Number of lines
        /// </summary>
        public int LineCount
        {
            get { return lineCount; }
            set { lineCount = value; }
        }


        [WritableValue]
        private string htmlTag = "";
        /// <summary>
        /// If you want to replace the hard return with an HTML tag.
        /// </summary>
        public string HtmlTag
        {
            get { return htmlTag; }
            set { htmlTag = value; }
        }


        public override void OutputString(StringBuilder sb)
        {
            // A count of zero or less appends nothing, and a count of 3 appends three newlines.
            for (int i = 0; i < lineCount; i++)
                sb.AppendLine();
        }

        public override void OutputHTMLString(StringBuilder sb)
        {
            // LineCount is not used here, so with the default empty tag only a bare newline is
            // added.
            sb.AppendLine(htmlTag);
        }
    }
}
