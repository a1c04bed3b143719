/*
 * Two folder-visibility choices for a picker, each with Description text for display.
 */
using System.ComponentModel;

namespace TorveNor.Design.Properties.Attributes
{
    public enum PickerFolderVisibility
    {
        [Description("Visible Folders")]
        Visible,
        [Description("All Folders")]
        All
    }
}
