using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Generates the types of XML data structures: the schema inferred from the XML sample gets
    /// its classes written, compiled and registered like an XSD structure's, in a folder under
    /// "Xml Data Structures".
    /// </summary>
    public static class XmlDataStructureHelper
    {
        private const string CODE_BUCKET_PREFIX = "XmlStructures.";

        private const string XML_STRUCTURES_FOLDER_PATH = "Xml Data Structures/";

        /// <summary>
        /// Generates and registers the types of the structure's XML sample under
        /// "Decisions.XmlStructures." and the structure's name; the root element's type is named
        /// after the root element. Returns the id of the folder that holds the types.
        /// </summary>
        public static string GenerateXMLDataStructure(XmlDataStructure entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            if (entity.XmlData == null || entity.XmlData.Length == 0)
                throw new BusinessRuleException("Xml data is not specified");

            XmlSchemaSet schemas;
            try
            {
                using (XmlReader reader = XmlReader.Create(new MemoryStream(entity.XmlData)))
                {
                    schemas = new XmlSchemaInference { TypeInference = XmlSchemaInference.InferenceOption.Relaxed }.InferSchema(reader);
                }
                schemas.Compile();
            }
            catch (Exception e) when (e is XmlException || e is XmlSchemaException || e is XmlSchemaInferenceException)
            {
                throw new BusinessRuleException("Invalid Xml: " + e.Message);
            }

            string name = StringUtils.StripInvalidCharactersFromLanguageName(entity.EntityName);
            return XSDDataStructureHelper.CompileAndRegister(schemas, "Decisions.XmlStructures." + name, CODE_BUCKET_PREFIX + name, XML_STRUCTURES_FOLDER_PATH + name);
        }
    }
}
