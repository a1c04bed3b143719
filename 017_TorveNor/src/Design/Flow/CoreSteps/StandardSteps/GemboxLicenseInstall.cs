/*
 * Sets the GemBox spreadsheet license, then registers a describer with the object-dump describer
 * factory for four GemBox types, so dumps of those objects show short labels. Initialize does both
 * steps, and DescribeObject then chooses a label by testing the object's type.
 */
using System;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.Utilities.Data;
using System.Drawing.Design;
using TorveNor.ServiceLayer;
using GemBox;
using GemBox.Spreadsheet;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public class GemboxLicenseInstall : IInitializable
    {
        public void Initialize()
        {
            SpreadsheetInfo.SetLicense("GEMBOX-LICENSE-KEY-PLACEHOLDER");

            ObjectDumpDescriberFactory.Instance.RegisterObjectForType(typeof(ExcelWorksheet), new GemBoxExcelDescriber());
            ObjectDumpDescriberFactory.Instance.RegisterObjectForType(typeof(ExcelFile), new GemBoxExcelDescriber());
            ObjectDumpDescriberFactory.Instance.RegisterObjectForType(typeof(ExcelCell), new GemBoxExcelDescriber());
            ObjectDumpDescriberFactory.Instance.RegisterObjectForType(typeof(CellBorder), new GemBoxExcelDescriber());
        }
    }

    public class GemBoxExcelDescriber : IObjectDumpDescriber
    {
        public string DescribeObject(object o)
        {
            // Type tests run in order, and anything that is not an ExcelFile, ExcelCell or
            // CellBorder falls to the last label, including ExcelWorksheet and null.
            if (o is ExcelFile)
                return "Excel File";
            else if (o is ExcelCell)
                return String.Format("Excel Cell: {0}", ((ExcelCell)o).Value);
            else if (o is CellBorder)
                return "Cell Border";
            else
                return "Excel Worksheet Data";
        }
    }
}
