/*
 * A text box part that adds nothing to FolderDataSilverPart's data settings.
 */
namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataTextBoxPart : FolderDataSilverPart
    {
    }
}
