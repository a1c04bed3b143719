using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TorveNor.ProjectConversion.DMN
{
    /// <summary>
    /// Reads and writes DMN definitions documents and maps DMN typeRefs (FEEL type names) to .NET
    /// types and back.
    /// </summary>
    public static class DmnParser
    {
        /// <summary>
        /// Namespace of the documents Export writes (DMN 1.3).
        /// </summary>
        public const string DMN_NAMESPACE = "https://www.omg.org/spec/DMN/20191111/MODEL/";

        private const string DEFINITIONS_ELEMENT = "definitions";

        /// <summary>
        /// Namespace of DMN 1.1 definitions documents.
        /// </summary>
        private const string DMN_1_1_NAMESPACE = "http://www.omg.org/spec/DMN/20151101/dmn.xsd";

        /// <summary>
        /// The DMN versions a document can be read as.
        /// </summary>
        public enum DmnVersionEnum
        {
            OMGVersion_1_1
        }

        /// <summary>
        /// Reads the definitions document of a file as the given DMN version: elements of another
        /// version's namespace are not read.
        /// </summary>
        public static DmnModel Parse(string filePath, DmnVersionEnum version)
        {
            string dmnXml = File.ReadAllText(filePath);
            try
            {
                using (StringReader input = new StringReader(dmnXml))
                {
                    return (DmnModel)CreateSerializer(DMN_1_1_NAMESPACE).Deserialize(input);
                }
            }
            catch (Exception ex)
            {
                throw new DmnParserException("DMN document could not be read as " + version, ex);
            }
        }

        /// <summary>
        /// Reads a definitions document of any DMN version: the model is read in the namespace its
        /// root element declares.
        /// </summary>
        public static DmnModel ParseString(string dmnXml)
        {
            if (string.IsNullOrWhiteSpace(dmnXml))
                throw new DmnParserException("DMN document is empty");

            try
            {
                string rootNamespace;
                using (XmlReader reader = XmlReader.Create(new StringReader(dmnXml)))
                {
                    reader.MoveToContent();
                    if (reader.LocalName != DEFINITIONS_ELEMENT)
                        throw new DmnParserException("DMN document must have a definitions root element, found " + reader.LocalName);
                    rootNamespace = reader.NamespaceURI;
                }

                using (StringReader input = new StringReader(dmnXml))
                {
                    return (DmnModel)CreateSerializer(rootNamespace).Deserialize(input);
                }
            }
            catch (DmnParserException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new DmnParserException("DMN document could not be read", ex);
            }
        }

        /// <summary>
        /// Writes the model as a UTF-8 DMN 1.3 definitions document.
        /// </summary>
        public static string Export(DmnModel model)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, DMN_NAMESPACE);
            using (Utf8StringWriter output = new Utf8StringWriter())
            {
                CreateSerializer(DMN_NAMESPACE).Serialize(output, model, namespaces);
                return output.ToString();
            }
        }

        private static XmlSerializer CreateSerializer(string dmnNamespace)
        {
            return new XmlSerializer(typeof(DmnModel), null, new Type[0], new XmlRootAttribute(DEFINITIONS_ELEMENT) { Namespace = dmnNamespace }, dmnNamespace);
        }

        /// <summary>
        /// The .NET type of a FEEL type name; a missing or unknown typeRef is taken as string.
        /// </summary>
        public static Type ConvertTypeRefToType(string typeRef)
        {
            switch ((typeRef ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "number":
                case "decimal":
                    return typeof(decimal);
                case "integer":
                case "int":
                    return typeof(int);
                case "long":
                    return typeof(long);
                case "double":
                    return typeof(double);
                case "boolean":
                case "bool":
                    return typeof(bool);
                case "date":
                case "datetime":
                case "date and time":
                    return typeof(DateTime);
                case "time":
                case "days and time duration":
                case "daytimeduration":
                    return typeof(TimeSpan);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// The FEEL type name of a .NET type: all numbers are "number"; a type without a FEEL
        /// counterpart is written as "string".
        /// </summary>
        public static string ConvertTypeToTypeRef(Type type)
        {
            if (type == null)
                return "string";
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool))
                return "boolean";
            if (type == typeof(DateTime))
                return "date and time";
            if (type == typeof(TimeSpan))
                return "days and time duration";
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float) || type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte))
                return "number";
            return "string";
        }
    }
}
