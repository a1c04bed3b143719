/*
 * Generates code from defined data structures and from enum data types in two forms. One form
 * writes into a code directory and returns IDataStructureCode. The other takes no directory and
 * returns FileData. It also lists the assembly references that a defined structure needs.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.CodeBucket;

namespace TorveNor.Utilities
{
    public interface IDataStructureCodeGenerator
    {
        IDataStructureCode GenerateCodeFromDefinedDataStructure(DefinedDataStructure datatype, string codeDirectory);
        IDataStructureCode GenerateCodeFromEnumDataType(EnumDataType datatype, string codeDirectory);
        FileData[] GenerateCodeFromDefinedDataStructure(DefinedDataStructure datatype);
        FileData GenerateCodeFromEnumDataType(EnumDataType datatype);
        AbstractAssemblyReference[] GetReferencedAssembliesFromDefinedDataStructure(DefinedDataStructure datatype);
    }
}
