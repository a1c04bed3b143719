/*
 * Decorates an XmlDictionaryWriter by forwarding every call to the wrapped writer. DateTime
 * values, whether written directly or boxed as objects, are first converted to the time zone of
 * the user context that InterceptorSerializer last deserialized on the current thread. Conversion
 * happens only when the writer is built with doDateTranslation set and that context exists.
 * Strings go through TranslateString, which returns them unchanged.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;
using System.Xml;

namespace ZenreLia.Utilities
{
    public class InterceptorWriter : XmlDictionaryWriter
    {
        /// <summary>
        /// When false, TranslateDate returns its input unchanged.
        /// </summary>
        private bool doDateTranslation;
        /// <summary>
        /// Receives every forwarded call and holds the actual output and writer state.
        /// </summary>
        private XmlDictionaryWriter realwriter;

        /// <summary>
        /// Identity hook that every string write routes through.
        /// </summary>
        public string TranslateString(string value)
        {
            return value;
        }

        /// <summary>
        /// With translation on and a context present on this thread, the value is converted by
        /// ToUserTime using that context's account time zone. With translation off, or no context
        /// on this thread, it comes back unchanged.
        /// </summary>
        public DateTime TranslateDate(DateTime dateTime)
        {
            if (doDateTranslation)
            {
                if (InterceptorSerializer.DeserializeUserContext != null)
                {
                    return dateTime.ToUserTime(InterceptorSerializer.DeserializeUserContext.GetAccount().GetUserTimeZone());
                }
            }
            return dateTime;
        }
        /// <summary>
        /// Boxed DateTime values, including nullable ones that hold a value, go through
        /// TranslateDate, and strings go through TranslateString. Anything else, including null, is
        /// returned as is.
        /// </summary>
        public object TranslateObject(object value)
        {
            if (value is DateTime)
            {
                return TranslateDate((DateTime)value);
            }
            else if (value is DateTime? && (value as DateTime?).HasValue)
            {
                return TranslateDate((value as DateTime?).Value);
            }
            else if (value is String)
            {
                return TranslateString((string)value);
            }
            else return value;
        }

        public InterceptorWriter(XmlDictionaryWriter realwriter, bool doDateTranslation)
        {
            this.doDateTranslation = doDateTranslation;
            this.realwriter = realwriter;
        }

        public override void WriteStartDocument()
        {
            realwriter.WriteStartDocument();
        }

        public override void WriteStartDocument(bool standalone)
        {
            realwriter.WriteStartDocument(standalone);
        }

        public override void WriteEndDocument()
        {
            realwriter.WriteEndDocument();
        }

        public override void WriteDocType(string name, string pubid, string sysid, string subset)
        {
            realwriter.WriteDocType(name, pubid, sysid, subset);
        }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            realwriter.WriteStartElement(prefix, localName, ns);
        }

        public override void WriteEndElement()
        {
            realwriter.WriteEndElement();
        }

        public override void WriteFullEndElement()
        {
            realwriter.WriteFullEndElement();
        }

        public override void WriteStartAttribute(string prefix, string localName, string ns)
        {
            realwriter.WriteStartAttribute(prefix, localName, ns);
        }

        public override void WriteEndAttribute()
        {
            realwriter.WriteEndAttribute();
        }

        public override void WriteCData(string text)
        {
            realwriter.WriteCData(text);
        }

        public override void WriteComment(string text)
        {
            realwriter.WriteComment(text);
        }

        public override void WriteProcessingInstruction(string name, string text)
        {
            realwriter.WriteProcessingInstruction(name, text);
        }

        public override void WriteEntityRef(string name)
        {
            realwriter.WriteEntityRef(name);
        }

        public override void WriteCharEntity(char ch)
        {
            realwriter.WriteCharEntity(ch);
        }

        public override void WriteWhitespace(string ws)
        {
            realwriter.WriteWhitespace(ws);
        }

        public override void WriteString(string text)
        {
            realwriter.WriteString(TranslateString(text));
        }

        /// <summary>
        /// String values are written with WriteString, so they are emitted as escaped text.
        /// </summary>
        public override void WriteValue(string value)
        {
            realwriter.WriteString(TranslateString(value));
        }

        public override void WriteValue(DateTime value)
        {
            realwriter.WriteValue(TranslateDate(value));
        }
        /// <summary>
        /// Object values are translated first, so a boxed DateTime is converted the same way as one
        /// passed to WriteValue(DateTime).
        /// </summary>
        public override void WriteValue(object value)
        {
            realwriter.WriteValue(TranslateObject(value));
        }

        public override void WriteSurrogateCharEntity(char lowChar, char highChar)
        {
            realwriter.WriteSurrogateCharEntity(lowChar, highChar);
        }

        public override void WriteChars(char[] buffer, int index, int count)
        {
            realwriter.WriteChars(buffer, index, count);
        }

        public override void WriteRaw(char[] buffer, int index, int count)
        {
            realwriter.WriteRaw(buffer, index, count);
        }

        public override void WriteRaw(string data)
        {
            realwriter.WriteRaw(data);
        }

        /// <summary>
        /// Binary data is forwarded as is, with no translation.
        /// </summary>
        public override void WriteBase64(byte[] buffer, int index, int count)
        {
            realwriter.WriteBase64(buffer, index, count);
        }

        public override void Close()
        {
            realwriter.Close();
        }

        public override void Flush()
        {
            realwriter.Flush();
        }

        /// <summary>
        /// Prefix lookups and WriteState report the wrapped writer's state, because this class
        /// keeps none of its own.
        /// </summary>
        public override string LookupPrefix(string ns)
        {
            return realwriter.LookupPrefix(ns);
        }

        public override System.Xml.WriteState WriteState
        {
            get
            {
                return realwriter.WriteState;
            }
        }

        public override void WriteXmlnsAttribute(string prefix, string namespaceUri)
        {
            realwriter.WriteXmlnsAttribute(prefix, namespaceUri);
        }
    }
}
