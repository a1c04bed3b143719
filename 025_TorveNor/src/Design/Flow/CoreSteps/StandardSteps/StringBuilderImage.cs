namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    using System;
    using System.Text;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Data.DataTypes;

    [Writable]
    public class StringBuilderImage : StringBuilderElementData
    {
        [WritableValue]
        private string altName;
        /// <summary>
        /// This is just for HTML and the ALT attribute. Empty string is acceptable here
        /// </summary>
        public string AlternateName
        {
            get { return altName; }
            set { altName = value; }
        }

        [WritableValue]
        private FileData image;
        /// <summary>
        /// The image to place there.
        /// </summary>
        public FileData Image
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// An image has no plain-text form, so nothing is written here.
        /// </summary>
        public override void OutputString(StringBuilder sb)
        { }

        public override void OutputHTMLString(StringBuilder sb)
        {
            // The alternate text is HTML-encoded so that it stays inside the
            // attribute.
            sb.Append("<IMG ALT=\"").Append(System.Net.WebUtility.HtmlEncode(altName)).Append("\" SRC=\"data:image/");
            // The file type becomes the subtype of the data URI, so "png" gives
            // "data:image/png;base64,".
            sb.Append(image.FileType);
            sb.Append(";base64,");
            sb.Append(Convert.ToBase64String(image.Contents));
            sb.Append("\">");
        }
    }

}
