/*
 * Internal enum of four return options for a raw SQL step, each labelled by a Description
 * attribute; ReturnListData's label is "Select Type".
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    internal enum RawSqlStepReturnOption
    {
        [Description("Select Type")]
        ReturnListData,
        [Description("Data Rows")]
        ReturnDynamicData,
        [Description("CSV File")]
        ReturnFileData,
        [Description("Excel File")]
        Excel
    }
}
