namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    using System;
    using System.Linq;
    using System.Text;
    using TorveNor.Design.ConfigurationStorage.Attributes;

    [Writable]
    public class StringBuilderStringList : StringBuilderElementData
    {
        [WritableValue]
        private string[] list;
        /// <summary>
        /// The list itself
        /// </summary>
        public string[] List
        {
            get { return list; }
            set { list = value; }
        }

        [WritableValue]
        private bool onePerLine;
        /// <summary>
        /// If false, then we will put each one beside each other, seperated by the string you set below, otherwise, we put each on a new line.
        /// </summary>
        public bool OnePerLine
        {
            get { return onePerLine; }
            set { onePerLine = value; }
        }

        [WritableValue]
        private string putBetweenEach;
        /// <summary>
        /// If you want to put anything between each one.
        /// </summary>
        public string PutBetweenEach
        {
            get { return putBetweenEach; }
            set { putBetweenEach = value; }
        }

        [WritableValue]
        private string htmlBeginTag;
        /// <summary>
        /// If you put something here then it will start with this before each one.
        /// </summary>
        public string HtmlBeginTag
        {
            get { return htmlBeginTag; }
            set { htmlBeginTag = value; }
        }

        [WritableValue]
        private string htmlEndTag = "";
        /// <summary>
        /// if you put something here it will put this at the end of each one
        /// </summary>
        public string HtmlEndTag
        {
            get { return htmlEndTag; }
            set { htmlEndTag = value; }
        }

        public override void OutputString(StringBuilder sb)
        {
            if (onePerLine)
            {
                // The separator is placed before the newline, so with ", " the items "a","b" give
                // "a, " then a line break then "b".
                sb.Append(string.Join(putBetweenEach + Environment.NewLine, list));
            }
            else
            {
                sb.Append(string.Join(putBetweenEach, list));
            }
            // Only the one-per-line form ends with a line break; the side-by-side form leaves the
            // builder on the same line.
            if (OnePerLine)
                sb.AppendLine();
        }

        public override void OutputHTMLString(StringBuilder sb)
        {
            // Each item is wrapped on its own before joining, so the separator falls outside the
            // tags, e.g. "<li>a</li>, <li>b</li>".
            string[] ans = list.Select(i => htmlBeginTag + i + htmlEndTag).ToArray();
            if (onePerLine)
            {
                // A null separator is joined as an empty string, so one-per-line items are split
                // by the line break alone.
                sb.Append(string.Join(putBetweenEach + Environment.NewLine, ans));
            }
            else
            {
                sb.Append(string.Join(putBetweenEach, ans));
            }
            if (OnePerLine)
                sb.AppendLine();
        }
    }
}
