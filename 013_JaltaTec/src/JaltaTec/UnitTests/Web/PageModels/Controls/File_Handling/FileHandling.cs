/*
 * Enumerations for the forms a file button can take and for the buttons of a CSV editor.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    public enum ButtonType
    {
        Button, Link, Clip
    }

    public enum CSVEditorButtons
    {
        MoveUp,
        MoveDown,
        InsertAbove,
        InsertDown,
        Download,
        Remove,
        Refresh,
        Upload
    }
}
