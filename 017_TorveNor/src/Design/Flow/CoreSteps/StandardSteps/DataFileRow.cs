/*
 * A writable, auto-registered native row type that adds nothing to DynamicDataRow: each
 * constructor passes its arguments straight to the matching base constructor, so a row can be
 * built from file data, from data pairs, or empty.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [Writable]
    [AutoRegisterNativeType]
    public class DataFileRow : DynamicDataRow
    {
        public DataFileRow(FileData fileData, CsvFileType fileType, int row, CSVSeparator separator, bool firstRowFieldNames, int? worksheetNumber = null) : base(fileData, fileType, row, separator, firstRowFieldNames, worksheetNumber)
        {
        }

        public DataFileRow()
        {
        }

        public DataFileRow(DataPair[] data) : base(data)
        {
        }
    }
}
