/*
 * Initial value source for a component, either a constant or flow data; Constant is the zero
 * default.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
    public enum SilverFormComponentInitialSource
    {
        [Description("Constant Value")]
        Constant = 0,
        [Description("From Flow Data")]
        FromData = 1
    }
}
