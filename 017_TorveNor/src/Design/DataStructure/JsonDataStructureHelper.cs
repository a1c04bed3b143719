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
    /// Generates the types of JSON data structures: the classes written from the JSON sample are
    /// compiled in a code bucket of the structure's own and registered as native types in its
    /// folder under "Json Data Structures".
    /// </summary>
    public static class JsonDataStructureHelper
    {
        private const string CODE_BUCKET_PREFIX = "JsonStructures.";

        private const string JSON_STRUCTURES_FOLDER_PATH = "Json Data Structures/";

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
        /// Writes, compiles and registers the classes of the structure's JSON sample, then stores
        /// the structure with its types' folder and full names. The namespace is the structure's
        /// own, else "Decisions.JsonStructures." and the structure's name. Gives the full name of the root class.
        /// </summary>
        public static string GenerateJsonDataStructure(JsonDataStructure entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            if (entity.JsonData == null || entity.JsonData.Length == 0)
                throw new BusinessRuleException("Json data is not specified");

            string name = StringUtils.StripInvalidCharactersFromLanguageName(entity.EntityName);
            string nameSpace = string.IsNullOrWhiteSpace(entity.DataTypeNamespace) ? "Decisions.JsonStructures." + name : entity.DataTypeNamespace;
            string source;
            try
            {
                source = JSONGenerator.GenerateClasses(entity.JsonData, nameSpace, name, entity.AllowNullableValues);
            }
            catch (JsonReaderException e)
            {
                throw new BusinessRuleException("Invalid Json: " + e.Message);
            }

            FileData file = new FileData("JsonDataTypes.cs", Encoding.UTF8.GetBytes(source));
            AssemblyNameReference[] references = DotNetReferences.Select(r => new AssemblyNameReference(r)).ToArray();
            CodeBucketService.Instance.AddOrUpdateCodeBucket(UserContextHolder.GetCurrent(), GetCodeBucketName(name), new[] { file }, references, BucketUpdateType.Override);
            CodeBucketHelper.BuildAndCompileAllCodeBuckets();

            string folderId = FolderService.CreateSubPath(new SystemUserContext(), "DATA STRUCTURES FOLDER", JSON_STRUCTURES_FOLDER_PATH + name);
            entity.DataStructuresFolderId = folderId;
            entity.DefinedDataStructureIds = RegisterTypes(nameSpace, folderId);

            new ORM<JsonDataStructure>().Store(entity);
            return nameSpace + "." + name;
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
