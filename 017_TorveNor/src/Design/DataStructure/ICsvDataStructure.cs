/*
 * Property contract for CSV-based data: the raw CSV bytes, file type and separator, the data type
 * names and folder it maps to, and its member list.
 */
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Utilities;


namespace TorveNor.Design.DataStructure
{
    public interface ICsvDataStructure
    {
        byte[] CsvData { get; set; }

        CsvFileType FileType { get; set; }

        CSVSeparator Separator { get; set; }

        string DataTypeName { get; set; }

        string DataTypeNameSpace { get; set; }

        /// <summary>
        /// Read-only, unlike the other properties; DataTypeName and DataTypeNameSpace are set
        /// separately.
        /// </summary>
        string DataTypeFullName { get; }

        string EntityFolderID { get; set; }

        string SuperClass { get; set; }

        string TemplateForType { get; set; }

        DefinedDataTypeDataMember[] Children { get; set; }

        bool CanChangeStorageOption { get; set; }

        bool HasTitles { get; set; }

        string EntityName { get; set; }

        OriginalNamePair[] OriginalFieldNames { get; set; }

        /// <summary>
        /// Nullable, so a structure may carry no worksheet index at all.
        /// </summary>
        int? WorksheetIndex { get; set; }

        bool IgnoreEmptyRows { get; set; }



    }
}
