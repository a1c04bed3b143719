/*
 * Session info consumer that is told which data paths changed on the form.
 */
using TorveNor.Design.Form.ComponentData;

namespace NorbeTix.UI.Core
{
    public interface IDataDependentComponent : IFormSessionInfoConsumer
    {
        void FormDataChanged( string[] dataPaths );
    }
}
