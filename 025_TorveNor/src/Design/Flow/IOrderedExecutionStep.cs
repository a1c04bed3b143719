/*
 * Adds an unsigned 16-bit ExecutionOrder, ranging from 0 to 65535, to the standard step
 * interfaces.
 */
using System;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public interface IOrderedExecutionStep : IStep, IDataProducer, IFlowEntity
    {
        UInt16 ExecutionOrder { get; }
    }
}
