/*
 * Wraps an XmlDictionaryReader and forwards every member to it, so node position, names and reader
 * state exist only in the wrapped reader and this class keeps no cursor of its own. Some members
 * pass their result through TranslateString, TranslateDate or TranslateObject before returning it,
 * and the rest return the wrapped reader's result directly. TranslateDate reinterprets non-UTC
 * date-times in the time zone of the account on the static
 * InterceptorSerializer.DeserializeUserContext, but only when the constructor flag is set. That
 * context is read at each translated call, so it must be assigned before reading for dates to be
 * converted. TranslateString returns its argument unchanged, so string-returning members give the
 * wrapped reader's text as it stands.
 */
using System;
using System.Xml;
using TorveNor.Utilities;

namespace ZenreLia.Utilities
{
    /// <summary>
    /// Use this to intercept certain read calls to an underlying reader.
    /// </summary>
    public class InterceptorReader : XmlDictionaryReader
    {
        /// <summary>
        /// The reader every member delegates to. It is assigned once in the constructor and never
        /// replaced, so this wrapper's position, node type and state are always those of the
        /// wrapped reader, and any read made directly on the wrapped reader also moves this
        /// wrapper.
        /// </summary>
        private XmlDictionaryReader realReader;
        /// <summary>
        /// When false, TranslateDate returns every value unchanged whatever the user context holds.
        /// It is fixed for the wrapper's lifetime because only the constructor assigns it.
        /// </summary>
        private bool doDateTranslation;

        /// <summary>
        /// Single hook for every translated string result: attribute values, Value, the indexers
        /// and string content reads. It returns its argument unchanged, including null, so those
        /// members yield exactly the wrapped reader's text.
        /// </summary>
        public string TranslateString(string value)
        {
            return value;
        }

        /// <summary>
        /// Converts a date-time to UTC with the deserializing user's time zone, but only when three
        /// conditions all hold: translation is enabled, a user context is set, and the value's Kind
        /// is not Utc. Any other value comes back exactly as passed in.
        /// </summary>
        public System.DateTime TranslateDate(System.DateTime dateTime)
        {
            // Checked first, so when translation is off the static user context is never touched.
            if (doDateTranslation)
            {
                // The context is static and shared by every reader, so whatever context is
                // assigned when the call is made decides whether and how this value is converted.
                // Changing it between reads changes the result for later values.
                if (InterceptorSerializer.DeserializeUserContext != null)
                {
                    // A value already marked Utc is returned as is, so it is never converted a
                    // second time. Values whose Kind is Local or Unspecified go on to conversion.
                    if (dateTime.Kind != System.DateTimeKind.Utc)
                    {
                        // SpecifyKind keeps the ticks and only changes the marker. For example, a
                        // Local 09:00 value becomes Unspecified 09:00, keeping the same clock
                        // reading, before it is handed to ToUTC.
                        dateTime = System.DateTime.SpecifyKind(dateTime, System.DateTimeKind.Unspecified);

                        // The zone is looked up through the context's account at each call rather
                        // than cached, and the result of ToUTC is returned in place of the input.
                        return DateUtilities.ToUTC(dateTime, InterceptorSerializer.DeserializeUserContext.GetAccount().GetUserTimeZone());
                    }
                }
            }
            // Reached when translation is off, no user context exists or the value's Kind is
            // already Utc.
            return dateTime;
        }

        /// <summary>
        /// Routes a boxed read result by its runtime type: DateTime goes through TranslateDate,
        /// string goes through TranslateString, and anything else, including null, is returned as
        /// given. The object-returning content reads use it, so ReadContentAs with typeof(DateTime)
        /// gets the same date handling as ReadContentAsDateTime.
        /// </summary>
        public object TranslateObject(object value)
        {
            // A boxed DateTime is unboxed, translated and boxed again, so the caller receives a
            // new box holding the translated value.
            if (value is System.DateTime)
                return TranslateDate((System.DateTime)value);
            else if (value is System.Nullable<System.DateTime> && (value as System.Nullable<System.DateTime>).HasValue)
                return new System.Nullable<System.DateTime>(TranslateDate((value as System.Nullable<System.DateTime>).Value));
            else if (value is string)
                return TranslateString((string)value);
            else
                return value;
        }

        /// <summary>
        /// Stores the reader without checking it for null, so a null reader only shows up when a
        /// member first forwards to it. The flag decides for the whole lifetime whether
        /// TranslateDate converts anything.
        /// </summary>
        public InterceptorReader(XmlDictionaryReader realReader, bool doDateTranslation)
        {
            this.realReader = realReader;
            this.doDateTranslation = doDateTranslation;
        }

        #region XmlDictionaryReader overrides

        /// <summary>
        /// Each GetAttribute overload routes its result through TranslateString. A missing
        /// attribute gives null from the wrapped reader, and TranslateString passes that null back.
        /// </summary>
        public override string GetAttribute(string name)
        {
            return TranslateString(realReader.GetAttribute(name));
        }

        public override string GetAttribute(string name, string namespaceURI)
        {
            return TranslateString(realReader.GetAttribute(name, namespaceURI));
        }
        public override string GetAttribute(int i)
        {
            return TranslateString(realReader.GetAttribute(i));
        }

        /// <summary>
        /// Attribute and element navigation is forwarded unchanged. Because the wrapper holds no
        /// cursor, NodeType, Value and the name properties then describe the wrapped reader's new
        /// position.
        /// </summary>
        public override bool MoveToAttribute(string name)
        {
            return realReader.MoveToAttribute(name);
        }

        public override bool MoveToAttribute(string name, string ns)
        {
            return realReader.MoveToAttribute(name, ns);
        }

        public override bool MoveToFirstAttribute()
        {
            return realReader.MoveToFirstAttribute();
        }

        public override bool MoveToNextAttribute()
        {
            return realReader.MoveToNextAttribute();
        }

        public override bool MoveToElement()
        {
            return realReader.MoveToElement();
        }

        /// <summary>
        /// Steps into attribute value nodes on the wrapped reader. The text of those nodes is then
        /// read through Value and so goes through TranslateString.
        /// </summary>
        public override bool ReadAttributeValue()
        {
            return realReader.ReadAttributeValue();
        }

        /// <summary>
        /// Advances the shared cursor. Nothing is translated here; translation happens only when a
        /// value is pulled through one of the translating members.
        /// </summary>
        public override bool Read()
        {
            return realReader.Read();
        }

        /// <summary>
        /// Closes the wrapped reader itself, so the wrapped reader cannot be used again after this
        /// wrapper is closed.
        /// </summary>
        public override void Close()
        {
            realReader.Close();
        }

        public override string LookupNamespace(string prefix)
        {
            return realReader.LookupNamespace(prefix);
        }

        public override void ResolveEntity()
        {
            realReader.ResolveEntity();
        }

        public override XmlNodeType NodeType
        {
            get { return realReader.NodeType; }
        }

        public override string LocalName
        {
            get { return realReader.LocalName; }
        }

        public override string NamespaceURI
        {
            get { return realReader.NamespaceURI; }
        }

        public override string Prefix
        {
            get { return realReader.Prefix; }
        }

        /// <summary>
        /// Value is the string path used while walking nodes, so it goes through TranslateString.
        /// The name, prefix and namespace properties around it are returned untranslated.
        /// </summary>
        public override string Value
        {
            get { return TranslateString(realReader.Value); }
        }

        public override int Depth
        {
            get { return realReader.Depth; }
        }

        public override string BaseURI
        {
            get { return realReader.BaseURI; }
        }

        public override bool IsEmptyElement
        {
            get { return realReader.IsEmptyElement; }
        }

        public override int AttributeCount
        {
            get { return realReader.AttributeCount; }
        }

        public override bool EOF
        {
            get { return realReader.EOF; }
        }

        public override ReadState ReadState
        {
            get { return realReader.ReadState; }
        }

        public override XmlNameTable NameTable
        {
            get { return realReader.NameTable; }
        }

        /// <summary>
        /// Canonicalization is run by the wrapped reader, so the canonical output it records comes
        /// from the input it reads and is not affected by TranslateString or TranslateDate.
        /// </summary>
        public override void StartCanonicalization(System.IO.Stream stream, bool includeComments, string[] inclusivePrefixes)
        {
            realReader.StartCanonicalization(stream, includeComments, inclusivePrefixes);
        }

        public override void EndCanonicalization()
        {
            realReader.EndCanonicalization();
        }

        /// <summary>
        /// The start-element and name-matching helpers only check or consume structure, so they
        /// forward without translation. Any exception for a mismatched element comes from the
        /// wrapped reader.
        /// </summary>
        public override void MoveToStartElement()
        {
            realReader.MoveToStartElement();
        }

        public override void MoveToStartElement(string name)
        {
            realReader.MoveToStartElement(name);
        }

        public override void MoveToStartElement(string localName, string namespaceUri)
        {
            realReader.MoveToStartElement(localName, namespaceUri);
        }

        public override void MoveToStartElement(System.Xml.XmlDictionaryString localName, System.Xml.XmlDictionaryString namespaceUri)
        {
            realReader.MoveToStartElement(localName, namespaceUri);
        }

        public override bool IsLocalName(string localName)
        {
            return realReader.IsLocalName(localName);
        }

        public override bool IsLocalName(System.Xml.XmlDictionaryString localName)
        {
            return realReader.IsLocalName(localName);
        }

        public override bool IsNamespaceUri(string namespaceUri)
        {
            return realReader.IsNamespaceUri(namespaceUri);
        }

        public override bool IsNamespaceUri(System.Xml.XmlDictionaryString namespaceUri)
        {
            return realReader.IsNamespaceUri(namespaceUri);
        }

        public override void ReadFullStartElement()
        {
            realReader.ReadFullStartElement();
        }

        public override void ReadFullStartElement(string name)
        {
            realReader.ReadFullStartElement(name);
        }

        public override void ReadFullStartElement(string localName, string namespaceUri)
        {
            realReader.ReadFullStartElement(localName, namespaceUri);
        }

        public override void ReadFullStartElement(System.Xml.XmlDictionaryString localName, System.Xml.XmlDictionaryString namespaceUri)
        {
            realReader.ReadFullStartElement(localName, namespaceUri);
        }

        public override void ReadStartElement(System.Xml.XmlDictionaryString localName, System.Xml.XmlDictionaryString namespaceUri)
        {
            realReader.ReadStartElement(localName, namespaceUri);
        }

        public override bool IsStartElement(System.Xml.XmlDictionaryString localName, System.Xml.XmlDictionaryString namespaceUri)
        {
            return realReader.IsStartElement(localName, namespaceUri);
        }

        public override int IndexOfLocalName(string[] localNames, string namespaceUri)
        {
            return realReader.IndexOfLocalName(localNames, namespaceUri);
        }

        public override int IndexOfLocalName(System.Xml.XmlDictionaryString[] localNames, System.Xml.XmlDictionaryString namespaceUri)
        {
            return realReader.IndexOfLocalName(localNames, namespaceUri);
        }

        /// <summary>
        /// This dictionary-string overload also uses TranslateString, so it matches the
        /// string-named GetAttribute overloads.
        /// </summary>
        public override string GetAttribute(System.Xml.XmlDictionaryString localName, System.Xml.XmlDictionaryString namespaceUri)
        {
            return TranslateString(realReader.GetAttribute(localName, namespaceUri));
        }

        /// <summary>
        /// Binary reads return raw bytes; the wrapper translates only string and date results.
        /// </summary>
        public override bool TryGetBase64ContentLength(out int length)
        {
            return realReader.TryGetBase64ContentLength(out length);
        }

        public override int ReadValueAsBase64(byte[] buffer, int offset, int count)
        {
            return realReader.ReadValueAsBase64(buffer, offset, count);
        }

        public override byte[] ReadContentAsBase64()
        {
            return realReader.ReadContentAsBase64();
        }

        /// <summary>
        /// String content reads use TranslateString. In the overloads below that match against a
        /// string list, the out index is whatever the wrapped reader reported, taken before
        /// translation.
        /// </summary>
        public override string ReadContentAsString()
        {
            return TranslateString(realReader.ReadContentAsString());
        }

        public override string ReadString()
        {
            return TranslateString(realReader.ReadString());
        }

        public override byte[] ReadContentAsBinHex()
        {
            return realReader.ReadContentAsBinHex();
        }

        public override int ReadContentAsChars(char[] chars, int offset, int count)
        {
            return realReader.ReadContentAsChars(chars, offset, count);
        }

        /// <summary>
        /// Goes through TranslateObject, so asking for typeof(DateTime) applies TranslateDate,
        /// asking for typeof(string) applies TranslateString, and other types pass through.
        /// </summary>
        public override object ReadContentAs(Type type, System.Xml.IXmlNamespaceResolver namespaceResolver)
        {
            return TranslateObject(realReader.ReadContentAs(type, namespaceResolver));
        }

        public override string ReadContentAsString(string[] strings, out int index)
        {
            return TranslateString(realReader.ReadContentAsString(strings, out index));
        }

        public override string ReadContentAsString(System.Xml.XmlDictionaryString[] strings, out int index)
        {
            return TranslateString(realReader.ReadContentAsString(strings, out index));
        }

        /// <summary>
        /// Decimal, float, UniqueId, Guid and TimeSpan content holds neither a string nor a
        /// DateTime, so these reads forward directly.
        /// </summary>
        public override decimal ReadContentAsDecimal()
        {
            return realReader.ReadContentAsDecimal();
        }

        public override float ReadContentAsFloat()
        {
            return realReader.ReadContentAsFloat();
        }

        public override UniqueId ReadContentAsUniqueId()
        {
            return realReader.ReadContentAsUniqueId();
        }

        public override Guid ReadContentAsGuid()
        {
            return realReader.ReadContentAsGuid();
        }

        public override TimeSpan ReadContentAsTimeSpan()
        {
            return realReader.ReadContentAsTimeSpan();
        }

        public override void ReadContentAsQualifiedName(out string localName, out string namespaceUri)
        {
            realReader.ReadContentAsQualifiedName(out localName, out namespaceUri);
        }

        /// <summary>
        /// This parameterless overload returns the wrapped reader's string directly. The overload
        /// taking a local name and namespace, further down, is the one that calls TranslateString.
        /// </summary>
        public override string ReadElementContentAsString()
        {
            return realReader.ReadElementContentAsString();
        }

        public override bool ReadElementContentAsBoolean()
        {
            return realReader.ReadElementContentAsBoolean();
        }

        public override int ReadElementContentAsInt()
        {
            return realReader.ReadElementContentAsInt();
        }

        public override long ReadElementContentAsLong()
        {
            return realReader.ReadElementContentAsLong();
        }

        public override float ReadElementContentAsFloat()
        {
            return realReader.ReadElementContentAsFloat();
        }

        public override double ReadElementContentAsDouble()
        {
            return realReader.ReadElementContentAsDouble();
        }

        public override decimal ReadElementContentAsDecimal()
        {
            return realReader.ReadElementContentAsDecimal();
        }

        /// <summary>
        /// Element date-time reads use TranslateDate, the same as ReadContentAsDateTime, so the
        /// element's value is converted with the user's zone when TranslateDate's three conditions
        /// hold.
        /// </summary>
        public override DateTime ReadElementContentAsDateTime()
        {
            return TranslateDate(realReader.ReadElementContentAsDateTime());
        }

        public override UniqueId ReadElementContentAsUniqueId()
        {
            return realReader.ReadElementContentAsUniqueId();
        }

        public override Guid ReadElementContentAsGuid()
        {
            return realReader.ReadElementContentAsGuid();
        }

        public override TimeSpan ReadElementContentAsTimeSpan()
        {
            return realReader.ReadElementContentAsTimeSpan();
        }

        public override byte[] ReadElementContentAsBase64()
        {
            return realReader.ReadElementContentAsBase64();
        }

        public override byte[] ReadElementContentAsBinHex()
        {
            return realReader.ReadElementContentAsBinHex();
        }

        /// <summary>
        /// Name lookups and dictionary-string lookups forward raw. TryGetValueAsDictionaryString
        /// gives the wrapped reader's value without TranslateString, even though Value itself is
        /// routed through it.
        /// </summary>
        public override void GetNonAtomizedNames(out string localName, out string namespaceUri)
        {
            realReader.GetNonAtomizedNames(out localName, out namespaceUri);
        }

        public override bool TryGetLocalNameAsDictionaryString(out XmlDictionaryString localName)
        {
            return realReader.TryGetLocalNameAsDictionaryString(out localName);
        }

        public override bool TryGetNamespaceUriAsDictionaryString(out XmlDictionaryString namespaceUri)
        {
            return realReader.TryGetNamespaceUriAsDictionaryString(out namespaceUri);
        }

        public override bool TryGetValueAsDictionaryString(out XmlDictionaryString value)
        {
            return realReader.TryGetValueAsDictionaryString(out value);
        }

        /// <summary>
        /// Array detection and array length are reported by the wrapped reader, so whether the
        /// typed array reads below apply depends on how the wrapped reader sees the input.
        /// </summary>
        public override bool IsStartArray(out Type type)
        {
            return realReader.IsStartArray(out type);
        }

        public override bool TryGetArrayLength(out int count)
        {
            return realReader.TryGetArrayLength(out count);
        }

        /// <summary>
        /// Boolean and numeric array reads forward unchanged, whether the names are given as
        /// strings or as dictionary strings.
        /// </summary>
        public override bool[] ReadBooleanArray(string localName, string namespaceUri)
        {
            return realReader.ReadBooleanArray(localName, namespaceUri);
        }

        public override bool[] ReadBooleanArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            return realReader.ReadBooleanArray(localName, namespaceUri);
        }

        public override int ReadArray(string localName, string namespaceUri, bool[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, bool[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override short[] ReadInt16Array(string localName, string namespaceUri)
        {
            return realReader.ReadInt16Array(localName, namespaceUri);
        }

        public override short[] ReadInt16Array(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            return realReader.ReadInt16Array(localName, namespaceUri);
        }

        public override int ReadArray(string localName, string namespaceUri, short[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, short[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int[] ReadInt32Array(string localName, string namespaceUri)
        {
            return realReader.ReadInt32Array(localName, namespaceUri);
        }

        public override int[] ReadInt32Array(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            return realReader.ReadInt32Array(localName, namespaceUri);
        }

        public override int ReadArray(string localName, string namespaceUri, int[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, int[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override long[] ReadInt64Array(string localName, string namespaceUri)
        {
            return realReader.ReadInt64Array(localName, namespaceUri);
        }

        public override long[] ReadInt64Array(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            return realReader.ReadInt64Array(localName, namespaceUri);
        }

        public override int ReadArray(string localName, string namespaceUri, long[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, long[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override float[] ReadSingleArray(string localName, string namespaceUri)
        {
            return realReader.ReadSingleArray(localName, namespaceUri);
        }

        public override float[] ReadSingleArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            return realReader.ReadSingleArray(localName, namespaceUri);
        }

        public override int ReadArray(string localName, string namespaceUri, float[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, float[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override double[] ReadDoubleArray(string localName, string namespaceUri)
        {
            return realReader.ReadDoubleArray(localName, namespaceUri);
        }

        public override double[] ReadDoubleArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            return realReader.ReadDoubleArray(localName, namespaceUri);
        }

        public override int ReadArray(string localName, string namespaceUri, double[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, double[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override decimal[] ReadDecimalArray(string localName, string namespaceUri)
        {
            return realReader.ReadDecimalArray(localName, namespaceUri);
        }

        public override decimal[] ReadDecimalArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            return realReader.ReadDecimalArray(localName, namespaceUri);
        }

        public override int ReadArray(string localName, string namespaceUri, decimal[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, decimal[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        /// <summary>
        /// The wrapped reader builds the array, then each element is replaced in place by its
        /// TranslateDate result and the same array instance is returned. A null result is passed
        /// back without looping, and an empty array skips the loop.
        /// </summary>
        public override DateTime[] ReadDateTimeArray(string localName, string namespaceUri)
        {
            DateTime[] arr = realReader.ReadDateTimeArray(localName, namespaceUri);
            if (arr != null)
                for (int i = 0; i < arr.Length; i++)
                {
                    arr[i] = TranslateDate(arr[i]);
                }
            return arr;
        }

        /// <summary>
        /// Same in-place translation as the string-named overload above, for dictionary-string
        /// names.
        /// </summary>
        public override DateTime[] ReadDateTimeArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            DateTime[] arr = realReader.ReadDateTimeArray(localName, namespaceUri);
            if (arr != null)
                for (int i = 0; i < arr.Length; i++)
                {
                    arr[i] = TranslateDate(arr[i]);
                }
            return arr;
        }

        /// <summary>
        /// This buffer-filling overload with string names returns the wrapped reader's values
        /// without TranslateDate. The dictionary-string overload below translates them.
        /// </summary>
        public override int ReadArray(string localName, string namespaceUri, DateTime[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, DateTime[] array, int offset, int count)
        {
            // Only the slots the wrapped reader filled are translated: read counts them starting
            // at offset. With offset 2 and read 3, the loop covers indices 2, 3 and 4 and leaves
            // the rest of the caller's buffer as it was. When read is 0 the loop does not run.
            int read = realReader.ReadArray(localName, namespaceUri, array, offset, count);
            for (int i = offset; i < offset + read; i++)
            {
                array[i] = TranslateDate(array[i]);
            }
            return read;
        }

        /// <summary>
        /// Guid and TimeSpan arrays carry no date or string values and forward directly.
        /// </summary>
        public override Guid[] ReadGuidArray(string localName, string namespaceUri)
        {
            return realReader.ReadGuidArray(localName, namespaceUri);
        }

        public override Guid[] ReadGuidArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            return realReader.ReadGuidArray(localName, namespaceUri);
        }

        public override int ReadArray(string localName, string namespaceUri, Guid[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, Guid[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override TimeSpan[] ReadTimeSpanArray(string localName, string namespaceUri)
        {
            return realReader.ReadTimeSpanArray(localName, namespaceUri);
        }

        public override TimeSpan[] ReadTimeSpanArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri)
        {
            return realReader.ReadTimeSpanArray(localName, namespaceUri);
        }

        public override int ReadArray(string localName, string namespaceUri, TimeSpan[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override int ReadArray(XmlDictionaryString localName, XmlDictionaryString namespaceUri, TimeSpan[] array, int offset, int count)
        {
            return realReader.ReadArray(localName, namespaceUri, array, offset, count);
        }

        public override bool CanCanonicalize
        {
            get { return realReader.CanCanonicalize; }
        }

        /// <summary>
        /// The quotas are the wrapped reader's, so its limits are the ones enforced on input read
        /// through this wrapper.
        /// </summary>
        public override XmlDictionaryReaderQuotas Quotas
        {
            get { return realReader.Quotas; }
        }

        /// <summary>
        /// Hands the boxed result to TranslateObject, so which translation applies depends on the
        /// runtime type the wrapped reader produces for the current content.
        /// </summary>
        public override object ReadContentAsObject()
        {
            return TranslateObject(realReader.ReadContentAsObject());
        }

        public override bool ReadContentAsBoolean()
        {
            return realReader.ReadContentAsBoolean();
        }

        /// <summary>
        /// ReadContentAsDateTime is translated. The boolean, double, int and long content reads
        /// around it are not.
        /// </summary>
        public override DateTime ReadContentAsDateTime()
        {
            return TranslateDate(realReader.ReadContentAsDateTime());
        }

        public override double ReadContentAsDouble()
        {
            return realReader.ReadContentAsDouble();
        }

        public override int ReadContentAsInt()
        {
            return realReader.ReadContentAsInt();
        }

        public override long ReadContentAsLong()
        {
            return realReader.ReadContentAsLong();
        }

        /// <summary>
        /// Like ReadContentAsObject, this parameterless form routes its boxed result through
        /// TranslateObject.
        /// </summary>
        public override object ReadElementContentAsObject()
        {
            return TranslateObject(realReader.ReadElementContentAsObject());
        }

        /// <summary>
        /// This named overload returns the wrapped reader's object without TranslateObject.
        /// </summary>
        public override object ReadElementContentAsObject(string localName, string namespaceURI)
        {
            return realReader.ReadElementContentAsObject(localName, namespaceURI);
        }

        public override bool ReadElementContentAsBoolean(string localName, string namespaceURI) 
        {
            return realReader.ReadElementContentAsBoolean(localName, namespaceURI);
        }

        /// <summary>
        /// Named element date-time reads are converted the same way as the parameterless form.
        /// </summary>
        public override DateTime ReadElementContentAsDateTime(string localName, string namespaceURI)
        {
            return TranslateDate(realReader.ReadElementContentAsDateTime(localName, namespaceURI));
        }

        public override double ReadElementContentAsDouble(string localName, string namespaceURI)
        {
            return realReader.ReadElementContentAsDouble(localName, namespaceURI);
        }

        public override float ReadElementContentAsFloat(string localName, string namespaceURI)
        {
            return realReader.ReadElementContentAsFloat(localName, namespaceURI);
        }

        public override decimal ReadElementContentAsDecimal(string localName, string namespaceURI)
        {
            return realReader.ReadElementContentAsDecimal(localName, namespaceURI);
        }

        public override int ReadElementContentAsInt(string localName, string namespaceURI)
        {
            return realReader.ReadElementContentAsInt(localName, namespaceURI);
        }

        public override long ReadElementContentAsLong(string localName, string namespaceURI)
        {
            return realReader.ReadElementContentAsLong(localName, namespaceURI);
        }

        /// <summary>
        /// Named element string reads go through TranslateString.
        /// </summary>
        public override string ReadElementContentAsString(string localName, string namespaceURI)
        {
            return TranslateString(realReader.ReadElementContentAsString(localName, namespaceURI));
        }

        /// <summary>
        /// Both ReadElementContentAs overloads pass their result to TranslateObject, so a DateTime
        /// or string return type is translated as in ReadContentAs.
        /// </summary>
        public override object ReadElementContentAs(Type returnType, IXmlNamespaceResolver namespaceResolver)
        {
            return TranslateObject(realReader.ReadElementContentAs(returnType, namespaceResolver));
        }

        public override object ReadElementContentAs(Type returnType, IXmlNamespaceResolver namespaceResolver, string localName, string namespaceURI)
        {
            return TranslateObject(realReader.ReadElementContentAs(returnType, namespaceResolver, localName, namespaceURI));
        }

        public override void MoveToAttribute(int i)
        {
            realReader.MoveToAttribute(i);
        }

        /// <summary>
        /// Moves the shared cursor past the current node and its children. Nothing inside is
        /// translated, because no value is returned.
        /// </summary>
        public override void Skip()
        {
            realReader.Skip();
        }

        /// <summary>
        /// Chunked binary reads fill the caller's buffer straight from the wrapped reader and
        /// return the count it reports.
        /// </summary>
        public override int ReadContentAsBase64(byte[] buffer, int index, int count)
        {
            return realReader.ReadContentAsBase64(buffer, index, count);
        }

        public override int ReadElementContentAsBase64(byte[] buffer, int index, int count)
        {
            return realReader.ReadElementContentAsBase64(buffer, index, count);
        }

        public override int ReadContentAsBinHex(byte[] buffer, int index, int count)
        {
            return realReader.ReadContentAsBinHex(buffer, index, count);
        }

        public override int ReadElementContentAsBinHex(byte[] buffer, int index, int count)
        {
            return realReader.ReadElementContentAsBinHex(buffer, index, count);
        }

        /// <summary>
        /// Chunked text reads bypass TranslateString, so text read this way is the wrapped reader's
        /// raw value.
        /// </summary>
        public override int ReadValueChunk(char[] buffer, int index, int count)
        {
            return realReader.ReadValueChunk(buffer, index, count);
        }

        /// <summary>
        /// Content positioning and start and end element handling forward unchanged and move the
        /// shared cursor.
        /// </summary>
        public override XmlNodeType MoveToContent()
        {
            return realReader.MoveToContent();
        }

        public override void ReadStartElement()
        {
            realReader.ReadStartElement();
        }

        public override void ReadStartElement(string name)
        {
            realReader.ReadStartElement(name);
        }

        public override void ReadStartElement(string localname, string ns)
        {
            realReader.ReadStartElement(localname, ns);
        }

        /// <summary>
        /// The ReadElementString overloads return the wrapped reader's text without
        /// TranslateString.
        /// </summary>
        public override string ReadElementString()
        {
            return realReader.ReadElementString();
        }

        public override string ReadElementString(string name)
        {
            return realReader.ReadElementString(name);
        }

        public override string ReadElementString(string localname, string ns)
        {
            return realReader.ReadElementString(localname, ns);
        }

        public override void ReadEndElement()
        {
            realReader.ReadEndElement();
        }

        public override bool IsStartElement()
        {
            return realReader.IsStartElement();
        }

        public override bool IsStartElement(string name)
        {
            return realReader.IsStartElement(name);
        }

        public override bool IsStartElement(string localname, string ns)
        {
            return realReader.IsStartElement(localname, ns);
        }

        /// <summary>
        /// The ReadToFollowing, ReadToDescendant and ReadToNextSibling searches move the shared
        /// cursor on the wrapped reader and report whether a match was found.
        /// </summary>
        public override bool ReadToFollowing(string name)
        {
            return realReader.ReadToFollowing(name);
        }

        public override bool ReadToFollowing(string localName, string namespaceURI)
        {
            return realReader.ReadToFollowing(localName, namespaceURI);
        }

        public override bool ReadToDescendant(string name)
        {
            return realReader.ReadToDescendant(name);
        }

        public override bool ReadToDescendant(string localName, string namespaceURI)
        {
            return realReader.ReadToDescendant(localName, namespaceURI);
        }

        public override bool ReadToNextSibling(string name)
        {
            return realReader.ReadToNextSibling(name);
        }

        public override bool ReadToNextSibling(string localName, string namespaceURI)
        {
            return realReader.ReadToNextSibling(localName, namespaceURI);
        }

        /// <summary>
        /// Inner and outer XML come back as raw markup from the wrapped reader, with no translation
        /// of the text or dates inside.
        /// </summary>
        public override string ReadInnerXml()
        {
            return realReader.ReadInnerXml();
        }

        public override string ReadOuterXml()
        {
            return realReader.ReadOuterXml();
        }

        /// <summary>
        /// The subtree reader comes straight from the wrapped reader rather than being wrapped
        /// again, so values read through it skip every translation in this class.
        /// </summary>
        public override XmlReader ReadSubtree()
        {
            return realReader.ReadSubtree();
        }

        /// <summary>
        /// Settings and the node properties that follow describe the wrapped reader directly.
        /// </summary>
        public override XmlReaderSettings Settings
        {
            get { return realReader.Settings; }
        }

        public override string Name
        {
            get { return realReader.Name; }
        }

        public override bool HasValue
        {
            get { return realReader.HasValue; }
        }

        public override bool IsDefault
        {
            get { return realReader.IsDefault; }
        }

        public override char QuoteChar
        {
            get { return realReader.QuoteChar; }
        }

        public override XmlSpace XmlSpace
        {
            get { return realReader.XmlSpace; }
        }

        public override string XmlLang
        {
            get { return realReader.XmlLang; }
        }

        public override System.Xml.Schema.IXmlSchemaInfo SchemaInfo
        {
            get { return realReader.SchemaInfo; }
        }

        /// <summary>
        /// Reports the wrapped reader's type for the current value. Translation keeps a DateTime as
        /// a DateTime and a string as a string, so this type stays accurate.
        /// </summary>
        public override Type ValueType
        {
            get { return realReader.ValueType; }
        }

        /// <summary>
        /// The indexers read attribute values and so use TranslateString, like GetAttribute.
        /// </summary>
        public override string this[int i]
        {
            get { return TranslateString(realReader[i]); }
        }

        public override string this[string name]
        {
            get { return TranslateString(realReader[name]); }
        }

        public override string this[string name, string namespaceURI]
        {
            get { return TranslateString(realReader[name, namespaceURI]); }
        }

        /// <summary>
        /// Capability flags come from the wrapped reader, so callers test its abilities before
        /// relying on entity resolution, binary reads or chunked values through this wrapper.
        /// </summary>
        public override bool CanResolveEntity
        {
            get { return realReader.CanResolveEntity; }
        }

        public override bool CanReadBinaryContent
        {
            get { return realReader.CanReadBinaryContent; }
        }

        public override bool CanReadValueChunk
        {
            get { return realReader.CanReadValueChunk; }
        }

        public override bool HasAttributes
        {
            get { return realReader.HasAttributes; }
        }

        #endregion
    }
}
