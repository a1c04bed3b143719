/*
 * Data-producing step exposing an unsigned 16-bit execution order, from 0 to 65535.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public interface IOrderedExecutionStep : IStep, IDataProducer
    {
        ushort ExecutionOrder { get; }
    }
}
