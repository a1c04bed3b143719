/*
 * Declares the contract for generating code from data structures and enum types. It also declares
 * the result container that lists written files and referenced assembly names, and CodeFile, which
 * pairs a file path with its content type. CodeFile equality decides which files the result
 * container rejects as duplicates.
 */
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities
{
    public interface IDataStructureCodeGenerator
    {
        IDataStructureCode GenerateCodeFromDefinedDataStructure(DefinedDataStructure datatype, string codeDirectory);
        IDataStructureCode GenerateCodeFromEnumDataType(EnumDataType datatype, string codeDirectory);
        FileData[] GenerateCodeFromDefinedDataStructure(DefinedDataStructure datatype);
        FileData GenerateCodeFromEnumDataType(EnumDataType datatype);
        TorveNor.ServiceLayer.Services.CodeBucket.AbstractAssemblyReference[] GetReferencedAssembliesFromDefinedDataStructure(DefinedDataStructure datatype);
    }

    public interface IDataStructureCode
    {
        IEnumerable<string> ReferencedAssembliesNames { get; }
        void AddAssemblyReference(string assemblyName);
        IEnumerable<CodeFile> Files { get; }
        void AddFile(CodeFile file);
    }

    public class CodeFile
    {
        private CodeFileType contentType;
        private string location;

        public CodeFileType ContentType { get { return contentType; } set { contentType = value; } }
        public string Location { get { return location; } set { location = value; } }

        /// <summary>
        /// Two files are equal when both content type and location match, with locations compared
        /// as ordinal strings; any object that is not a CodeFile is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            return (obj is CodeFile) && (((CodeFile)obj).contentType == contentType && ((CodeFile)obj).location == location);
        }

        public override int GetHashCode()
        {
            // Hashing only the location stays consistent with Equals, since equal files share a
            // location; a null location hashes to 0.
            return location == null ? 0 : location.GetHashCode();
        }
    }
}
