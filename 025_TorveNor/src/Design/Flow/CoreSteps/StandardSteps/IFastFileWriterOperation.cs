using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Enables the ability to do stuff asynchronously from the
    /// calling thread.
    /// </summary>
    public interface IFastFileWriterOperation
    {
        /// <summary>
        /// The status flags and Exception are settable so the operation can report back from DoIt.
        /// </summary>
        Boolean IsWaiting { get; set; }
        Boolean IsComplete { get; set; }
        Exception Exception { get; set; }

        void DoIt(FastFileWriter cw);
    }
}
