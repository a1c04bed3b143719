/*
 * Output choices. Their Description texts partly repeat QueryDataReturnOption's ("Select Type",
 * "Data Rows"), and member names such as ChouceType are not the displayed text.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    public enum OutputQueryOption
    {
        [Description("Create Type")]
        CreateType,

        [Description("Select Type")]
        ChouceType,

        [Description("Data Rows")]
        DynamicDataRow,

        [Description("CSV Data Rows")]
        CSVFileData,

        [Description("None")]
        None
    } // enum OutputQueryOption
}
