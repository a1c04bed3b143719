/*
 * Turns a structure's XSD files into .NET types. The schemas are read and compiled together, and a
 * nested writer produces C# source with one XML-serializable class per complex type. The source is
 * compiled as a code bucket, and its types are then registered in a folder.
 * GenerateXSDDataStructure checks the input and derives the names. CompileAndRegister rebuilds all
 * code buckets before it registers the namespace's types. Inside the writer, global elements and
 * types are named first, and any anonymous type met while writing is queued and written later in
 * the same namespace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Generates the types of XSD data structures: a class is written for every complex type and
    /// element of the schemas, compiled in a code bucket of the structure's own and registered as
    /// a native type in its folder under "XSD Data Structures".
    /// </summary>
    public static class XSDDataStructureHelper
    {
        /// <summary>
        /// Bucket and folder names are a prefix plus the structure's cleaned name. The folder path
        /// ends in a slash so that the name becomes a sub path.
        /// </summary>
        private const string CODE_BUCKET_PREFIX = "XSDStructures.";

        private const string XSD_STRUCTURES_FOLDER_PATH = "XSD Data Structures/";

        /// <summary>
        /// Generates and registers the types of the structure's schemas under
        /// "Decisions.XSDStructures." and the structure's name; returns the id of the folder that
        /// holds them.
        /// </summary>
        public static string GenerateXSDDataStructure(XSDDataStructure entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");

            // Null XsdData counts as no files, and null entries are skipped. For example, [file,
            // null] leaves one file, while [null] leaves none and fails on the next check.
            FileData[] files = (entity.XsdData ?? new FileData[0]).Where(f => f != null).ToArray();
            if (files.Length == 0)
                throw new BusinessRuleException("XSD data is not specified");

            XmlSchemaSet schemas = new XmlSchemaSet();
            try
            {
                foreach (FileData file in files)
                {
                    // A file with no contents is read as an empty stream, which fails as XML and
                    // ends in the same error as a bad schema.
                    using (XmlReader reader = XmlReader.Create(new MemoryStream(file.Contents ?? new byte[0])))
                    {
                        schemas.Add(XmlSchema.Read(reader, null));
                    }
                }
                // Compiling the whole set resolves references between the files, so a type used in
                // one file and declared in another is found.
                schemas.Compile();
            }
            catch (Exception e) when (e is XmlException || e is XmlSchemaException)
            {
                // Only XML and schema errors become business rule errors carrying the parser
                // message; any other exception passes through unchanged.
                throw new BusinessRuleException("Invalid Xsd: " + e.Message);
            }

            // The cleaned entity name is shared by namespace, bucket and folder. For example,
            // Orders gives the bucket XSDStructures.Orders and the folder path XSD Data
            // Structures/Orders.
            string name = StringUtils.StripInvalidCharactersFromLanguageName(entity.EntityName);
            return CompileAndRegister(schemas, "Decisions.XSDStructures." + name, CODE_BUCKET_PREFIX + name, XSD_STRUCTURES_FOLDER_PATH + name);
        }

        /// <summary>
        /// Writes the classes of the compiled schemas in the namespace, compiles them in the code
        /// bucket and registers them in the folder at the path under the data structures folder;
        /// returns the folder's id.
        /// </summary>
        internal static string CompileAndRegister(XmlSchemaSet schemas, string nameSpace, string codeBucketName, string folderPath)
        {
            // All classes go into one source text, and so into a single file of the bucket.
            string source = new ClassWriter(nameSpace).Write(schemas);

            FileData file = new FileData("XmlDataTypes.cs", Encoding.UTF8.GetBytes(source));
            // The bucket is built against the same .NET references as JSON structures.
            AssemblyNameReference[] references = JsonDataStructureHelper.DotNetReferences.Select(r => new AssemblyNameReference(r)).ToArray();
            CodeBucketService.Instance.AddOrUpdateCodeBucket(UserContextHolder.GetCurrent(), codeBucketName, new[] { file }, references, BucketUpdateType.Override);
            // Every code bucket is rebuilt here, before registration, so the new namespace's types
            // exist by the time RegisterTypes looks for them.
            CodeBucketHelper.BuildAndCompileAllCodeBuckets();

            // The folder is made under the data structures folder with a system user context,
            // while the bucket was saved under the current user's context.
            string folderId = FolderService.CreateSubPath(new SystemUserContext(), "DATA STRUCTURES FOLDER", folderPath);
            JsonDataStructureHelper.RegisterTypes(nameSpace, folderId);
            return folderId;
        }

        /// <summary>
        /// Writes XML serializable classes: one per named complex type, per global element of a
        /// complex type and per local element of an anonymous complex type, each named as in the
        /// schema. Elements become properties (arrays when they repeat), attributes attribute
        /// properties and simple content a text property.
        /// </summary>
        private class ClassWriter
        {
            private readonly string nameSpace;
            private readonly StringBuilder source = new StringBuilder();
            /// <summary>
            /// Each complex type gets one class name, and this map also stops a type from being
            /// queued twice.
            /// </summary>
            private readonly Dictionary<XmlSchemaComplexType, string> classNames = new Dictionary<XmlSchemaComplexType, string>();
            /// <summary>
            /// Class names already handed out in the namespace, compared case-sensitively as C#
            /// names are.
            /// </summary>
            private readonly HashSet<string> usedNames = new HashSet<string>(StringComparer.Ordinal);
            /// <summary>
            /// Types that are named but not yet written; writing a class can add more.
            /// </summary>
            private readonly Queue<XmlSchemaComplexType> toWrite = new Queue<XmlSchemaComplexType>();
            /// <summary>
            /// The global element that first used a type; that type's class gets an XmlRoot for it.
            /// </summary>
            private readonly Dictionary<XmlSchemaComplexType, XmlSchemaElement> rootElements = new Dictionary<XmlSchemaComplexType, XmlSchemaElement>();

            public ClassWriter(string nameSpace)
            {
                this.nameSpace = nameSpace;
            }

            public string Write(XmlSchemaSet schemas)
            {
                // Global elements come first, so an anonymous type takes the element's name and
                // the element's type is marked as a root.
                foreach (XmlSchemaElement element in schemas.GlobalElements.Values)
                {
                    if (element.ElementSchemaType is XmlSchemaComplexType complexType)
                    {
                        // When several global elements share one type, the first keeps the root.
                        if (!rootElements.ContainsKey(complexType))
                            rootElements[complexType] = element;
                        GetClassName(complexType, element.Name);
                    }
                }
                foreach (XmlSchemaType type in schemas.GlobalTypes.Values)
                {
                    // Built-in types in the XSD namespace are skipped. A type already named
                    // through an element is found in classNames and not queued again.
                    if (type is XmlSchemaComplexType complexType && type.QualifiedName.Namespace != XmlSchema.Namespace)
                        GetClassName(complexType, type.Name);
                }

                source.AppendLine("using System;");
                source.AppendLine("using System.Xml.Serialization;");
                source.AppendLine();
                source.AppendLine("namespace " + nameSpace);
                source.AppendLine("{");
                bool first = true;
                // The queue is drained until writing stops finding new types. Each type is queued
                // once, so the loop ends.
                while (toWrite.Count > 0)
                {
                    if (!first)
                        source.AppendLine();
                    first = false;
                    WriteClass(toWrite.Dequeue());
                }
                source.AppendLine("}");
                return source.ToString();
            }

            private string GetClassName(XmlSchemaComplexType complexType, string nameHint)
            {
                string className;
                if (classNames.TryGetValue(complexType, out className))
                    return className;

                // Named types keep their schema name, and anonymous ones take the hint. Clashes
                // get a number: two anonymous Item types become @Item and @Item1, and a third
                // becomes @Item2.
                string baseName = MakeIdentifier(string.IsNullOrEmpty(complexType.Name) ? nameHint : complexType.Name);
                className = baseName;
                for (int n = 1; usedNames.Contains(className); n++)
                    className = baseName + n;
                usedNames.Add(className);
                classNames[complexType] = className;
                toWrite.Enqueue(complexType);
                return className;
            }

            private void WriteClass(XmlSchemaComplexType complexType)
            {
                string className = classNames[complexType];
                source.AppendLine("    [Serializable]");
                XmlSchemaElement rootElement;
                // A root element's type gets XmlRoot with that element's name, and other named
                // types get XmlType. Anonymous local types get neither and take their element name
                // from the property that holds them.
                if (rootElements.TryGetValue(complexType, out rootElement))
                    source.AppendLine("    [XmlRoot(\"" + rootElement.QualifiedName.Name + "\", Namespace = \"" + rootElement.QualifiedName.Namespace + "\")]");
                else if (!string.IsNullOrEmpty(complexType.Name))
                    source.AppendLine("    [XmlType(\"" + complexType.QualifiedName.Name + "\", Namespace = \"" + complexType.QualifiedName.Namespace + "\")]");
                source.AppendLine("    public class " + className);
                source.AppendLine("    {");

                // Members may not share the class name, so it is reserved first: a child element
                // Order in class @Order becomes @Order1.
                HashSet<string> memberNames = new HashSet<string>(StringComparer.Ordinal) { className };
                WriteParticle(complexType.ContentTypeParticle, false, memberNames);

                foreach (XmlSchemaAttribute attribute in complexType.AttributeUses.Values)
                {
                    // Optional attributes of value types are kept as text, as the serializer
                    // cannot leave out a nullable attribute.
                    string typeName = attribute.Use == XmlSchemaUse.Required
                        ? GetSimpleTypeName(attribute.AttributeSchemaType)
                        : "string";
                    string memberName = GetMemberName(attribute.QualifiedName.Name, memberNames);
                    source.AppendLine("        [XmlAttribute(\"" + attribute.QualifiedName.Name + "\")]");
                    source.AppendLine("        public " + typeName + " " + memberName + " { get; set; }");
                }

                // Text-only content gets a typed text property; mixed content always gets a string
                // one. The name Value is deduplicated too, so with an attribute called Value it
                // becomes @Value1.
                if (complexType.ContentType == XmlSchemaContentType.TextOnly || complexType.IsMixed)
                {
                    string typeName = complexType.ContentType == XmlSchemaContentType.TextOnly && complexType.Datatype != null
                        ? GetSimpleTypeName(complexType.Datatype.TypeCode)
                        : "string";
                    source.AppendLine("        [XmlText]");
                    source.AppendLine("        public " + typeName + " " + GetMemberName("Value", memberNames) + " { get; set; }");
                }

                source.AppendLine("    }");
            }

            private void WriteParticle(XmlSchemaParticle particle, bool repeated, HashSet<string> memberNames)
            {
                if (particle == null)
                    return;
                // Repetition is inherited: in a sequence with maxOccurs unbounded holding a and b,
                // both become arrays even if each occurs once inside it.
                bool repeats = repeated || particle.MaxOccurs > 1;

                // Sequences, choices and all groups are flattened into members of the same class.
                if (particle is XmlSchemaGroupBase group)
                {
                    foreach (XmlSchemaObject item in group.Items)
                        if (item is XmlSchemaParticle itemParticle)
                            WriteParticle(itemParticle, repeats, memberNames);
                    return;
                }

                // Wildcard content is kept as raw XML elements.
                if (particle is XmlSchemaAny)
                {
                    source.AppendLine("        [XmlAnyElement]");
                    source.AppendLine("        public System.Xml.XmlElement[] " + GetMemberName("Any", memberNames) + " { get; set; }");
                    return;
                }

                // Other particle kinds add no member.
                if (!(particle is XmlSchemaElement element))
                    return;

                string typeName;
                // The array shortcut applies only when the element does not itself repeat; a
                // repeating wrapper stays an array of its own class.
                XmlSchemaElement arrayItem = repeats ? null : GetArrayItem(element.ElementSchemaType as XmlSchemaComplexType);
                if (arrayItem != null)
                {
                    // A wrapper of one repeated element and nothing else is an array of that element.
                    string itemType = arrayItem.ElementSchemaType is XmlSchemaComplexType itemComplexType
                        ? GetClassName(itemComplexType, arrayItem.QualifiedName.Name)
                        : GetSimpleTypeName(arrayItem.ElementSchemaType);
                    source.AppendLine("        [XmlArray(\"" + element.QualifiedName.Name + "\", Namespace = \"" + element.QualifiedName.Namespace + "\")]");
                    source.AppendLine("        [XmlArrayItem(\"" + arrayItem.QualifiedName.Name + "\", Namespace = \"" + arrayItem.QualifiedName.Namespace + "\")]");
                    // For example, Items holding repeated Item elements of xs:int becomes an int[]
                    // named @Items, serialized as the Items wrapper with Item children.
                    source.AppendLine("        public " + itemType + "[] " + GetMemberName(element.QualifiedName.Name, memberNames) + " { get; set; }");
                    return;
                }
                // A complex element type gets its class name, which queues the class if it is new.
                if (element.ElementSchemaType is XmlSchemaComplexType complexType)
                    typeName = GetClassName(complexType, element.QualifiedName.Name);
                else
                {
                    typeName = GetSimpleTypeName(element.ElementSchemaType);
                    // An optional or nillable value stays null when the element is not there.
                    if (!repeats && (element.MinOccurs == 0 || element.IsNillable) && IsValueType(typeName))
                        typeName += "?";
                }

                string memberName = GetMemberName(element.QualifiedName.Name, memberNames);
                // IsNullable is added only where a ? was added, that is, for optional or nillable
                // single values of value types. Complex types and strings never get it.
                string nullable = typeName.EndsWith("?") ? ", IsNullable = true" : string.Empty;
                source.AppendLine("        [XmlElement(\"" + element.QualifiedName.Name + "\", Namespace = \"" + element.QualifiedName.Namespace + "\"" + nullable + ")]");
                // Repeating elements become arrays, serialized as a flat run of elements with no
                // wrapper.
                source.AppendLine("        public " + typeName + (repeats ? "[]" : string.Empty) + " " + memberName + " { get; set; }");
            }

            private static XmlSchemaElement GetArrayItem(XmlSchemaComplexType complexType)
            {
                // A wrapper qualifies only if it has no attributes and element-only content, with
                // a non-repeating sequence of exactly one item. That item must be an element with
                // maxOccurs above 1.
                if (complexType == null || complexType.AttributeUses.Count > 0 || complexType.ContentType != XmlSchemaContentType.ElementOnly
                    || !(complexType.ContentTypeParticle is XmlSchemaSequence sequence) || sequence.MaxOccurs > 1 || sequence.Items.Count != 1)
                    return null;
                return sequence.Items[0] is XmlSchemaElement item && item.MaxOccurs > 1 ? item : null;
            }

            private string GetMemberName(string name, HashSet<string> memberNames)
            {
                // Names are deduplicated per class, so the same element name appearing in many
                // classes gets the plain name in each.
                string baseName = MakeIdentifier(name);
                string memberName = baseName;
                for (int n = 1; memberNames.Contains(memberName); n++)
                    memberName = baseName + n;
                memberNames.Add(memberName);
                return memberName;
            }
        }

        private static string GetSimpleTypeName(XmlSchemaType type)
        {
            // A missing type, or one with no datatype, falls back to string.
            return type == null || type.Datatype == null ? "string" : GetSimpleTypeName(type.Datatype.TypeCode);
        }

        private static string GetSimpleTypeName(XmlTypeCode typeCode)
        {
            switch (typeCode)
            {
                case XmlTypeCode.Boolean:
                    return "bool";
                case XmlTypeCode.Decimal:
                    return "decimal";
                case XmlTypeCode.Float:
                    return "float";
                case XmlTypeCode.Double:
                    return "double";
                // xs:integer and its sign-restricted forms are unbounded in XSD, so they are kept
                // as text rather than put into a fixed-size number.
                case XmlTypeCode.Integer:
                case XmlTypeCode.NonPositiveInteger:
                case XmlTypeCode.NegativeInteger:
                case XmlTypeCode.NonNegativeInteger:
                case XmlTypeCode.PositiveInteger:
                    return "string";
                case XmlTypeCode.Long:
                    return "long";
                case XmlTypeCode.Int:
                    return "int";
                case XmlTypeCode.Short:
                    return "short";
                // xs:byte is signed, -128 to 127, hence sbyte; xs:unsignedByte maps to the C#
                // byte.
                case XmlTypeCode.Byte:
                    return "sbyte";
                case XmlTypeCode.UnsignedLong:
                    return "ulong";
                case XmlTypeCode.UnsignedInt:
                    return "uint";
                case XmlTypeCode.UnsignedShort:
                    return "ushort";
                case XmlTypeCode.UnsignedByte:
                    return "byte";
                case XmlTypeCode.DateTime:
                case XmlTypeCode.Date:
                    return "DateTime";
                case XmlTypeCode.Base64Binary:
                case XmlTypeCode.HexBinary:
                    return "byte[]";
                // Every other code, e.g. time, duration or anyURI, is text.
                default:
                    return "string";
            }
        }

        private static bool IsValueType(string typeName)
        {
            // Of the names the mapping returns, only string and byte[] are reference types, so
            // every other one can take a ?.
            return typeName != "string" && typeName != "byte[]";
        }

        /// <summary>
        /// A C# identifier from an XML name: characters that may not stand in an identifier become
        /// underscores, and a leading digit gets an underscore first.
        /// </summary>
        private static string MakeIdentifier(string name)
        {
            StringBuilder identifier = new StringBuilder();
            // Null or empty names give _: nothing is appended, so the underscore is inserted.
            foreach (char c in name ?? string.Empty)
                identifier.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            if (identifier.Length == 0 || char.IsDigit(identifier[0]))
                identifier.Insert(0, '_');
            // The @ makes even a keyword a legal name: class becomes @class, and 2nd-item becomes
            // @_2nd_item.
            return "@" + identifier;
        }
    }
}
