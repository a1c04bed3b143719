/*
 * Column whose editing can be switched on or off.
 */
namespace NorbeTix.UI.Controls.DataGrid
{
    public interface ISilverDataGridEditableColumn
    {
        bool AllowEdit { get; set; }
    }
}
