using System.Runtime.Serialization;
using PdfSharp.Drawing;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Font of an export text: family name, size in points and style flags.
    /// </summary>
    [DataContract]
    public class ExportFont
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public double Size { get; set; }

        [DataMember]
        public bool Bold { get; set; }

        [DataMember]
        public bool Italic { get; set; }

        [DataMember]
        public bool Underline { get; set; }

        /// <summary>
        /// The style flags as a PDF font style.
        /// </summary>
        public XFontStyleEx XFontStyle
        {
            get
            {
                XFontStyleEx style = Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular;
                if (Italic)
                    style |= XFontStyleEx.Italic;
                if (Underline)
                    style |= XFontStyleEx.Underline;
                return style;
            }
        }

        /// <summary>
        /// The style flags as a drawing font style.
        /// </summary>
        public System.Drawing.FontStyle FontStyle
        {
            get
            {
                System.Drawing.FontStyle style = Bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
                if (Italic)
                    style |= System.Drawing.FontStyle.Italic;
                if (Underline)
                    style |= System.Drawing.FontStyle.Underline;
                return style;
            }
        }
    }
}
