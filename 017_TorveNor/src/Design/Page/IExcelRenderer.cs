
/*
 * A component that writes itself into the ExcelExportContainer the caller passes in.
 */
namespace TorveNor.Design.Page
{
    public interface IExcelRenderer
    {
        void Render(ExcelExportContainer container);
    }
}
