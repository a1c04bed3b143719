/*
 * A form surface with a settable root container and a read-only form font.
 */
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Forms
{
    public interface IFormSurface
    {
        IFormContainer RootContainer { get; set; }

        LabelAttributes FormFont { get; }
    }
}
