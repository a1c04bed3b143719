/*
 * XmlTextWriter subclasses whose output is exactly that of XmlTextWriter. DateTransformXmlWriter
 * only passes its three constructor forms on to BaseTransformXmlWriter. BaseTransformXmlWriter
 * overrides the writer's members and forwards each call, with the same arguments, to
 * XmlTextWriter. Document content, escaping and writer state therefore all follow XmlTextWriter's
 * own rules.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace TorveNor.Utilities.Data
{
    public class DateTransformXmlWriter : BaseTransformXmlWriter
    {
        public DateTransformXmlWriter(TextWriter w) : base(w)
        {
        }

        public DateTransformXmlWriter(Stream w, Encoding encoding) : base(w, encoding)
        {
        }

        public DateTransformXmlWriter(String filename, Encoding encoding) : base(filename, encoding)
        {
        }
    }

    public class BaseTransformXmlWriter : XmlTextWriter
    {
        public BaseTransformXmlWriter(TextWriter w) : base(w)
        {
        }

        /// <summary>
        /// A null encoding makes XmlTextWriter write UTF-8 and leave the encoding attribute out of
        /// the declaration.
        /// </summary>
        public BaseTransformXmlWriter(Stream w, Encoding encoding) : base(w, encoding)
        {
        }

        /// <summary>
        /// The file is created, replacing any existing file of that name.
        /// </summary>
        public BaseTransformXmlWriter(String filename, Encoding encoding) : base(filename, encoding)
        {
        }



        public override void WriteStartDocument()
        {
            base.WriteStartDocument();
        }

        /// <summary>
        /// The flag adds standalone="yes" or "no" to the XML declaration.
        /// </summary>
        public override void WriteStartDocument(bool standalone)
        {
            base.WriteStartDocument(standalone);
        }
        /// <summary>
        /// Closes any elements or attributes still open, so the document ends well formed.
        /// </summary>
        public override void WriteEndDocument()
        {
            base.WriteEndDocument();
        }

        public override void WriteDocType(string name, string pubid, string sysid, string subset)
        {
            base.WriteDocType(name, pubid, sysid, subset);
        }


        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            base.WriteStartElement(prefix, localName, ns);
        }

        /// <summary>
        /// Uses the short "/&gt;" form when the element has no content; WriteFullEndElement below
        /// always writes a separate end tag.
        /// </summary>
        public override void WriteEndElement()
        {
            base.WriteEndElement();
        }

        public override void WriteFullEndElement()
        {
            base.WriteFullEndElement();
        }

        public override void WriteStartAttribute(string prefix, string localName, string ns)
        {
            base.WriteStartAttribute(prefix, localName, ns);
        }

        public override void WriteEndAttribute()
        {
            base.WriteEndAttribute();
        }

        public override void WriteCData(string text)
        {
            base.WriteCData(text);
        }

        public override void WriteComment(string text)
        {
            base.WriteComment(text);
        }

        public override void WriteProcessingInstruction(string name, string text)
        {
            base.WriteProcessingInstruction(name, text);
        }

        public override void WriteEntityRef(string name)
        {
            base.WriteEntityRef(name);
        }
        public override void WriteCharEntity(char ch)
        {
            base.WriteCharEntity(ch);
        }

        public override void WriteWhitespace(string ws)
        {
            base.WriteWhitespace(ws);
        }

        /// <summary>
        /// Text is escaped here, while the WriteRaw overloads pass markup through unescaped.
        /// </summary>
        public override void WriteString(string text)
        {
            base.WriteString(text);
        }

        /// <summary>
        /// XmlWriter takes the low surrogate first, and the call keeps that order.
        /// </summary>
        public override void WriteSurrogateCharEntity(char lowChar, char highChar)
        {
            base.WriteSurrogateCharEntity(lowChar, highChar);
        }

        public override void WriteChars(char[] buffer, int index, int count)
        {
            base.WriteChars(buffer, index, count);
        }

        public override void WriteRaw(char[] buffer, int index, int count)
        {
            base.WriteRaw(buffer, index, count);
        }

        public override void WriteRaw(String data)
        {
            base.WriteRaw(data);
        }

        /// <summary>
        /// Writes the given byte range as Base64 text.
        /// </summary>
        public override void WriteBase64(byte[] buffer, int index, int count)
        {
            base.WriteBase64(buffer, index, count);
        }

        /// <summary>
        /// Closing also closes the underlying stream or text writer.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }

        public override void Flush()
        {
            base.Flush();
        }

        /// <summary>
        /// Returns null when no prefix in scope is bound to the namespace.
        /// </summary>
        public override String LookupPrefix(string ns)
        {
            return base.LookupPrefix(ns);
        }

        public override WriteState WriteState
        {
            get
            {
                return base.WriteState;
            }
        }
    }
}
