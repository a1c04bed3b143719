/*
 * At initialization sets the GemBox spreadsheet license and registers GemBoxExcelDescriber for
 * four GemBox types, so the object dumper describes them with short fixed text.
 */
using TorveNor.ServiceLayer;
using GemBox.Spreadsheet;


namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This Initializable installs the GemBox licsense so that all gembox code can execute un-impeded.
    /// </summary>
    public class GemboxLicenseInstall : IInitializable
    {

        public void Initialize()
        {
            // Runs first so the license is set before anything else here touches GemBox types.
            SpreadsheetInfo.SetLicense("YOUR-GEMBOX-LICENSE-KEY");

            // Each type gets its own describer instance; the describer holds no state, so all four
            // behave alike.
            ObjectDumpDescriberFactory.Instance.RegisterObjectForType(typeof (GemBox.Spreadsheet.ExcelWorksheet),new GemBoxExcelDescriber());
            ObjectDumpDescriberFactory.Instance.RegisterObjectForType(typeof (GemBox.Spreadsheet.ExcelFile),new GemBoxExcelDescriber());
            ObjectDumpDescriberFactory.Instance.RegisterObjectForType(typeof (GemBox.Spreadsheet.ExcelCell),new GemBoxExcelDescriber());
            ObjectDumpDescriberFactory.Instance.RegisterObjectForType(typeof (GemBox.Spreadsheet.CellBorder),new GemBoxExcelDescriber());

        }

    }

    /// <summary>
    /// This class is a simple object dump describer for gembox so that the machine data does not get dumped into the logs
    /// </summary>
    public class GemBoxExcelDescriber : IObjectDumpDescriber
    {
        /// <summary>
        /// Only three types are matched; anything else, ExcelWorksheet included, falls through to
        /// the worksheet label.
        /// </summary>
        public string DescribeObject(object o)
        {
            if(o is GemBox.Spreadsheet.ExcelFile)
            {
                return "Excel File";
            }

            if(o is GemBox.Spreadsheet.ExcelCell)
            {
                // Appends the cell's Value as text, so a cell holding 42 reads Excel Cell: 42.
                return "Excel Cell: " + ((GemBox.Spreadsheet.ExcelCell)(o)).Value;
            }
            if (o is GemBox.Spreadsheet.CellBorder)
            {
                return "Cell Border";
            }
            return "Excel Worksheet Data";
        }
    }

}
