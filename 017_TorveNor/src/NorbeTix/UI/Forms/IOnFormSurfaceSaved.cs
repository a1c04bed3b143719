/*
 * Callback invoked after the form surface has been saved.
 */
using TorveNor.Design.Form;

namespace NorbeTix.UI.Forms
{
    public interface IOnFormSurfaceSaved
    {
        void AfterFormSurfaceSaved();
    }
}
