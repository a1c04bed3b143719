/*
 * Told which form data paths have changed.
 */
namespace NorbeTix.UI.Core
{
    public interface IDataDependentComponent
    {
        void FormDataChanged(string[] dataPaths);
    }
}
