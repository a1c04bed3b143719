/*
 * Column that sets itself up from a report column description.
 */
using TorveNor.Design.Report.Service.Comunication;

namespace NorbeTix.UI.Controls.DataGrid
{
    public interface ISilverDataGridInitializableColumn
    {
        void Initialize(ReportColumnInfo columnInfo);
    }
}
