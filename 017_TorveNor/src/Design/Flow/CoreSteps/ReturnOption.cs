/*
 * Forms a report's data can be returned in; the Description labels differ from the member names,
 * for example ReturnListData shows as "Select Type" and ReturnFileData as "CSV File".
 */
using System;
using TorveNor.ServiceLayer;
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum ReturnOption
    {
        [Description("Select Type")]
        ReturnListData,
        [Description("Data Rows")]
        ReturnDynamicData,
        [Description("CSV File")]
        ReturnFileData,
        [Description("All Report Data")]
        AllReportData,
        [Description("Excel File")]
        Excel,
        [Description("PDF File")]
        PDF
    }
}
