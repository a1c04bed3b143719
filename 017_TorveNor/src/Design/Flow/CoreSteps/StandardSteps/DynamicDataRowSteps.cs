/*
 * Exposes a dynamic data row's cells as static flow steps, each handing its work straight to the
 * row it receives. The class attribute files every method under the listed categories. The count
 * step is built on the all-cells step rather than on the row directly.
 */
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps 
{
    [AutoRegisterMethodsOnClass(true, "Data", "List", "Dynamic Row")]
    public static class DynamicDataRowSteps
    {
        [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
        public static CellValue GetCellByName(DynamicDataRow row, string name)
        {
            return row.GetByName(name);
        }

        [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
        public static string[] GetCellNames(DynamicDataRow row)
        {
            return row.GetNames();
        }

        [ShapeImageAndColorProvider(null, "plain|table_selection_cell.svg")]
        public static CellValue[] GetAllCells(DynamicDataRow row) 
        {   
            return row.GetCells();
        }

        [ShapeImageAndColorProvider(null, "flow step images|flow_data.svg")]
        [AutoRegisterMethod("Get Cell By Position", false)]
        public static CellValue GetCellByPostion(DynamicDataRow row, int position)
        {
            return row.VerifyField(position);
        }

        [ShapeImageAndColorProvider(null, "flow step images|math.svg")]
        public static int GetCellCount(DynamicDataRow row)
        {
            // The count is the length of the array GetAllCells returns, so a row with three cells
            // yields 3.
            return GetAllCells(row).Length;
        }
    }
}
