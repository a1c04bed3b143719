using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Builds flow structures from a JSON schema: the root object and every object it holds or
    /// refers to become flow structures in the schema structure's namespace and folder, and every
    /// string enumeration a value list named after its property.
    /// </summary>
    public static class JsonSchemaDataStructureHelper
    {
        /// <summary>
        /// Generates and stores the structures of the schema, the root one named after the schema
        /// structure, then stores the schema structure with their full names.
        /// </summary>
        public static void GenerateAndSaveJsonSchemaDataStructure(JsonSchemaDataStructure entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            if (entity.JsonSchemaData == null || entity.JsonSchemaData.Length == 0)
                throw new BusinessRuleException("Json schema data is not specified");

            JObject schema = JObject.Parse(Encoding.UTF8.GetString(entity.JsonSchemaData));
            Generator generator = new Generator(schema, entity.DataTypeNamespace, entity.EntityFolderID);
            generator.GetObjectType(schema, StringUtils.StripInvalidCharactersFromLanguageName(entity.EntityName));

            entity.DefinedDataStructureIDs = generator.GeneratedNames.ToArray();
            new ORM<JsonSchemaDataStructure>().Store(entity);
        }

        private class Generator
        {
            private readonly JObject root;
            private readonly string nameSpace;
            private readonly string folderId;
            private readonly Dictionary<string, string> referencedTypes = new Dictionary<string, string>();

            public readonly List<string> GeneratedNames = new List<string>();

            public Generator(JObject root, string nameSpace, string folderId)
            {
                this.root = root;
                this.nameSpace = nameSpace;
                this.folderId = folderId;
            }

            /// <summary>
            /// Stores the flow structure of an object schema and gives its full name; its members
            /// are the schema's properties, required ones not nullable.
            /// </summary>
            public string GetObjectType(JObject schema, string name)
            {
                SimpleFlowStructure structure = new SimpleFlowStructure();
                structure.DataTypeNameSpace = nameSpace;
                structure.DataTypeName = name;
                structure.EntityName = name;
                structure.EntityFolderID = folderId;

                HashSet<string> required = new HashSet<string>((schema["required"] as JArray ?? new JArray()).Select(r => (string)r));
                List<DefinedDataTypeDataMember> members = new List<DefinedDataTypeDataMember>();
                JObject properties = schema["properties"] as JObject ?? new JObject();
                foreach (JProperty property in properties.Properties())
                {
                    string memberName = StringUtils.StripInvalidCharactersFromLanguageName(property.Name);
                    JObject propertySchema = property.Value as JObject ?? new JObject();
                    bool isList;
                    string typeName = GetMemberType(propertySchema, memberName, out isList);
                    members.Add(new DefinedDataTypeDataMember
                    {
                        RelationshipName = memberName,
                        RelatedToDataType = typeName,
                        IsList = isList,
                        AllowNull = !required.Contains(property.Name),
                        DisplayOrder = members.Count
                    });
                }
                structure.Children = members.ToArray();

                DataStructureService.AddOrUpdateDataStructure(structure);
                GeneratedNames.Add(structure.DataTypeFullName);
                return structure.DataTypeFullName;
            }

            private string GetMemberType(JObject schema, string name, out bool isList)
            {
                isList = false;
                string reference = (string)schema["$ref"];
                if (!string.IsNullOrEmpty(reference))
                    return GetReferencedType(reference, name);

                if (schema["enum"] is JArray values)
                    return GetEnumType(values, name);

                string type = GetSchemaType(schema);
                switch (type)
                {
                    case "array":
                        isList = true;
                        bool itemIsList;
                        JObject items = schema["items"] as JObject ?? new JObject();
                        return GetMemberType(items, name, out itemIsList);
                    case "object":
                        return GetObjectType(schema, name);
                    case "integer":
                        return typeof(int).FullName;
                    case "number":
                        return typeof(decimal).FullName;
                    case "boolean":
                        return typeof(bool).FullName;
                    case "string":
                        string format = (string)schema["format"];
                        return format == "date-time" || format == "date" ? typeof(DateTime).FullName : typeof(string).FullName;
                    default:
                        return typeof(string).FullName;
                }
            }

            /// <summary>
            /// A reference to a definition of the schema, generated once and named after the
            /// definition; an enumeration keeps the name of the property that refers to it.
            /// </summary>
            private string GetReferencedType(string reference, string propertyName)
            {
                string typeName;
                if (referencedTypes.TryGetValue(reference, out typeName))
                    return typeName;

                JToken target = root;
                foreach (string part in reference.TrimStart('#').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    target = target?[part.Replace("~1", "/").Replace("~0", "~")];
                JObject definition = target as JObject;
                if (definition == null)
                    throw new BusinessRuleException(string.Format("Json schema reference {0} was not found", reference));

                bool isList;
                string definitionName = StringUtils.StripInvalidCharactersFromLanguageName(reference.Substring(reference.LastIndexOf('/') + 1));
                typeName = GetMemberType(definition, definition["enum"] is JArray ? propertyName : definitionName, out isList);
                referencedTypes[reference] = typeName;
                return typeName;
            }

            private string GetEnumType(JArray values, string name)
            {
                EnumDataType enumType = new EnumDataType();
                enumType.DataTypeNameSpace = nameSpace;
                enumType.DataTypeName = name;
                enumType.EntityName = name;
                enumType.EntityFolderID = folderId;
                enumType.EnumValues = values.Select(v => (string)v).Where(v => !string.IsNullOrEmpty(v)).ToArray();

                enumType = DataStructureService.Instance.SaveAndGetEnumStructure(new SystemUserContext(), enumType);
                GeneratedNames.Add(enumType.DataTypeFullName);
                return enumType.DataTypeFullName;
            }

            /// <summary>
            /// The schema's type; of a list of types the first that is not "null", and "object"
            /// for a schema with properties but no type.
            /// </summary>
            private static string GetSchemaType(JObject schema)
            {
                JToken type = schema["type"];
                if (type is JArray types)
                    return types.Select(t => (string)t).FirstOrDefault(t => t != "null");
                if (type != null)
                    return (string)type;
                return schema["properties"] != null ? "object" : null;
            }
        }
    }
}
