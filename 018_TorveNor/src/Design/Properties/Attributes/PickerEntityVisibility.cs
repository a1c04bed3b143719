/*
 * Two entity-visibility choices for a picker, each with Description text for display.
 */
using System.ComponentModel;

namespace TorveNor.Design.Properties.Attributes
{
    public enum PickerEntityVisibility
    {
        [Description("Visible Entities")]
        Visible,
        [Description("All Entities")]
        All
    }
}
