/*
 * Query output choices whose Description text differs from the member names; for example,
 * ReturnListData is described as "Select Type".
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    public enum QueryDataReturnOption
    {
        [Description("Select Type")]
        ReturnListData,

        [Description("Data Rows")]
        ReturnDynamicData,

        [Description("CSV File")]
        ReturnFileData
    } // enum QueryDataReturnOption

}
