/*
 * Data-producing step that supplies a delete warning string.
 */
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    public interface IStepWithDeleteWarning : IStep, IDataProducer
    {
        string GetDeleteWarning();
    }
}
