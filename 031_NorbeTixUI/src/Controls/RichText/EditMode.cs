/*
 * Chooses between Html and Text editing in the rich text control.
 */
namespace NorbeTix.UI.Controls.RichText
{
    public enum EditMode
    {
        Html,
        Text
    }
}
