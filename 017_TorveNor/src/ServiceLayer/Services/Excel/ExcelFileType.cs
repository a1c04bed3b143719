/*
 * Three spreadsheet formats; Csv is 0, then Excel_xls and Excel_xlsx.
 */
namespace TorveNor.ServiceLayer.Services.Excel
{
    public enum ExcelFileType
    {
        Csv,
        Excel_xls,
        Excel_xlsx
    }
}
