/*
 * Column description: full type name plus whether users may group, sort, filter or edit.
 */
namespace NorbeTix.UI.Controls.DataGrid
{
    public interface ISilverDataGridColumn
    {
        string FullTypeName { get; }

        bool CanUserGroup { get; }
        bool CanUserSort { get; }
        bool CanUserFilter { get; }
        bool CanUserEdit { get; }
    }
}
