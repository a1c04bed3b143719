using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Decisions.JSONClassGenerator;
using Newtonsoft.Json;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Generates the types of JSON data structures: each class of the JSON sample is a flow
    /// structure. (The XSD structures' classes are compiled in a code bucket of their own and
    /// registered as native types, RegisterTypes.)
    /// </summary>
    public static class JsonDataStructureHelper
    {
        private const string CODE_BUCKET_PREFIX = "JsonStructures.";

        /// <summary>
        /// Framework assemblies referenced when compiling the generated source.
        /// </summary>
        public static readonly string[] DotNetReferences = new[]
        {
            "mscorlib.dll",
            "System.dll",
            "System.Core.dll",
            "System.Data.dll",
            "System.Web.Services.dll",
            "System.Xml.dll",
            "System.Xml.Linq.dll"
        };

        public static string GetCodeBucketName(string name)
        {
            return CODE_BUCKET_PREFIX + name;
        }

        /// <summary>
        /// Stores a flow structure for each class of the structure's JSON sample, in the
        /// structure's folder, compiles them, then stores the structure with their full names.
        /// The namespace is the structure's own, else "Decisions.JsonStructures." and the
        /// structure's name. Gives the full name of the root class.
        /// </summary>
        public static string GenerateJsonDataStructure(JsonDataStructure entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            if (entity.JsonData == null || entity.JsonData.Length == 0)
                throw new BusinessRuleException("Json data is not specified");

            string name = StringUtils.StripInvalidCharactersFromLanguageName(entity.EntityName);
            string nameSpace = string.IsNullOrWhiteSpace(entity.DataTypeNamespace) ? "Decisions.JsonStructures." + name : entity.DataTypeNamespace;
            List<KeyValuePair<string, List<JSONField>>> classes;
            try
            {
                classes = JSONGenerator.InferClasses(entity.JsonData, name, entity.AllowNullableValues);
            }
            catch (JsonReaderException e)
            {
                throw new BusinessRuleException("Invalid Json: " + e.Message);
            }

            // Generated before as native types, the structure kept its classes in a code bucket of
            // its own: the flow structures take their place.
            CodeBucketService.Instance.RemoveCodeBucketCodeFiles(new SystemUserContext(), GetCodeBucketName(name), new[] { "JsonDataTypes.cs" });

            // The classes of members are stored before the classes that hold them; all are
            // compiled once at the end.
            List<string> fullNames = new List<string>();
            for (int i = classes.Count - 1; i >= 0; i--)
            {
                SimpleFlowStructure structure = new SimpleFlowStructure();
                structure.DataTypeNameSpace = nameSpace;
                structure.DataTypeName = classes[i].Key;
                structure.EntityName = classes[i].Key;
                structure.EntityFolderID = entity.EntityFolderID;
                string[] memberNames = JSONGenerator.GetMemberNames(classes[i].Key, classes[i].Value);
                structure.Children = classes[i].Value.Select((field, j) => GetMember(field.Type, memberNames[j], nameSpace, j)).ToArray();
                structure.Store();
                fullNames.Insert(0, structure.DataTypeFullName);
            }
            DataStructureService.UpdateDataStructureCodeBuckets();

            entity.DataStructuresFolderId = entity.EntityFolderID;
            entity.DefinedDataStructureIds = fullNames.ToArray();
            new ORM<JsonDataStructure>().Store(entity);
            return fullNames[0];
        }

        /// <summary>
        /// The member of an inferred JSON type: an object is of its class, an array a list of its
        /// items' type (a list of lists is text), a value that was null in part of the sample
        /// allows null, and a value of no one kind is text.
        /// </summary>
        private static DefinedDataTypeDataMember GetMember(JSONDataType type, string memberName, string nameSpace, int displayOrder)
        {
            DefinedDataTypeDataMember member = new DefinedDataTypeDataMember { RelationshipName = memberName, DisplayOrder = displayOrder };
            if (type.Type == JSONDataTypeEnumeration.Array)
            {
                member.IsList = true;
                type = type.InternalType;
            }
            switch (type.Type)
            {
                case JSONDataTypeEnumeration.Object:
                    member.RelatedToDataType = nameSpace + "." + type.AssignedName;
                    break;
                case JSONDataTypeEnumeration.Integer:
                case JSONDataTypeEnumeration.NullableInteger:
                    member.RelatedToDataType = typeof(int).FullName;
                    break;
                case JSONDataTypeEnumeration.Long:
                case JSONDataTypeEnumeration.NullableLong:
                    member.RelatedToDataType = typeof(long).FullName;
                    break;
                case JSONDataTypeEnumeration.Float:
                case JSONDataTypeEnumeration.NullableFloat:
                    member.RelatedToDataType = typeof(double).FullName;
                    break;
                case JSONDataTypeEnumeration.Boolean:
                case JSONDataTypeEnumeration.NullableBoolean:
                    member.RelatedToDataType = typeof(bool).FullName;
                    break;
                case JSONDataTypeEnumeration.Date:
                case JSONDataTypeEnumeration.NullableDate:
                    member.RelatedToDataType = typeof(DateTime).FullName;
                    break;
                default:
                    member.RelatedToDataType = typeof(string).FullName;
                    break;
            }
            member.AllowNull = type.Type == JSONDataTypeEnumeration.NullableInteger || type.Type == JSONDataTypeEnumeration.NullableLong
                || type.Type == JSONDataTypeEnumeration.NullableFloat || type.Type == JSONDataTypeEnumeration.NullableBoolean
                || type.Type == JSONDataTypeEnumeration.NullableDate;
            return member;
        }

        /// <summary>
        /// Registers the newly compiled serializable types of the namespace as native types kept
        /// in the folder, and gives their full names.
        /// </summary>
        internal static string[] RegisterTypes(string nameSpace, string folderId)
        {
            ORM<NativeDataType> orm = new ORM<NativeDataType>();
            List<string> registered = new List<string>();
            foreach (Type type in TypeUtilities.GetNewTypes())
            {
                if (type.Namespace != nameSpace || type.GetCustomAttributes(typeof(SerializableAttribute), false).Length == 0)
                    continue;

                TypeUtilities.RegisterNativeType(type);
                NativeDataType nativeType = orm.Fetch(type.FullName);
                if (nativeType != null && nativeType.EntityFolderID != folderId)
                {
                    nativeType.EntityFolderID = folderId;
                    orm.Store(nativeType);
                }
                registered.Add(type.FullName);
            }
            return registered.ToArray();
        }
    }
}
