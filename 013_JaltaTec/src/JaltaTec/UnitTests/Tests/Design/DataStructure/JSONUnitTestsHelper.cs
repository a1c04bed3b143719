/*
 * Turns a JsonDataStructure into compiled types and registered data structures. C# source is
 * generated from its JSON and stored in a code bucket with a fixed list of .NET references. All
 * code buckets are then rebuilt, and each newly seen serializable type is registered under a
 * folder for that structure. The three methods run in that order, and the public entry point
 * returns the folder id that registration produced.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using System.Text;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public class JSONUnitTestsHelper
    {
        /// <summary>
        /// Assembly file names that are turned into AssemblyNameReference objects and attached to
        /// the bucket for compiling the generated source.
        /// </summary>
        internal static string[] DotNetReferences = new[]
        {
            "mscorlib.dll",
            "System.dll",
            "System.Core.dll",
            "System.Data.dll",
            "System.Web.Services.dll",
            "System.Xml.dll",
            "System.Xml.Linq.dll"
        };

        public static string GenerateJsonDataSructureWithNativeDataType(JsonDataStructure jsonDataStructure)
        {
            // The stripped name feeds the bucket name, the namespace and the folder path, so
            // entity names that strip to the same text share all three.
            string jsonName = (TorveNor.StringUtils.StripInvalidCharactersFromLanguageName(
                jsonDataStructure.EntityName));
            string bucketName = JsonDataStructureHelper.GetCodeBucketName(jsonName);
            string nameSpace = "Decisions.JsonStructures." + jsonName;

            // The generated classes are placed under "Decisions.JsonStructures." plus the stripped
            // name.
            string generateJson = Decisions.JSONClassGenerator.JSONGenerator.GenerateClasses(
                jsonDataStructure.JsonData,
                nameSpace,
                jsonName);

            FileData customData = new FileData("JsonDataTypes.cs",
                System.Text.Encoding.UTF8.GetBytes(generateJson));
            var referenceedAsemblies = DotNetReferences.Select(r => new AssemblyNameReference(r))
                                    .ToArray();
            var isNew = CodeBucketService.Instance.GetCodeBucket(UserContextHolder.GetCurrent(), bucketName) == null;

            CodeBucketService.Instance.AddOrUpdateCodeBucket(UserContextHolder.GetCurrent(), bucketName,
                                                             new[] {customData},
                                                        referenceedAsemblies,
                                                             TorveNor.ServiceLayer.Services.CodeBucket.BucketUpdateType.Override);
            
            // Compilation has to finish before registration, because RegisterJsonDataTypes reads
            // the types reported by TypeUtilities.GetNewTypes.
            CodeBucketHelper.BuildAndCompileAllCodeBuckets();

            return RegisterJsonDataTypes(jsonName);
        }
        internal static string RegisterJsonDataTypes(string jsonStructureName)
        {
            string folderID = GetJsonStorageFolderID(jsonStructureName);

            // Types without a [Serializable] attribute declared directly on them (the inherit flag
            // is false) are skipped.
            foreach (Type type in TypeUtilities.GetNewTypes())
            {
                if (type.GetCustomAttributes(typeof(SerializableAttribute), false).Length == 0)
                {
                    continue;
                }
                // Lookup and registration use a SystemUserContext rather than the current user's
                // context.
                AbstractDataType found = DataStructureService.Instance.GetDataStructureByNamespaceAndName(new SystemUserContext(), type.Namespace, type.Name);

                // Types already registered under the same namespace and name are left alone, so
                // repeated runs do not register them twice.
                if (found == null)
                {
                    DataStructureService.Instance.RegisterNativeType(new SystemUserContext(), type.Namespace, type.Name, folderID);
                }
            }
            return folderID;
        }

        /// <summary>
        /// Gets a folder id located at /DATA STRUCTURES FOLDER/Json Data Structures
        /// The folder will be created if doesn't already exist
        /// </summary>
        public static string GetJsonStorageFolderID(string jsonStructureName)
        {
            // The second argument is a relative path, "Json Data Structures/<name>", below "DATA
            // STRUCTURES FOLDER".
            string folderID = FolderService.CreateSubPath(new SystemUserContext(), "DATA STRUCTURES FOLDER",
                                                          "Json Data Structures/" + jsonStructureName);
            return folderID;
        }

    }
}
