/*
 * Operation object for a FastFileWriter: DoIt closes the given writer through CloseInternal, while
 * IsWaiting, IsComplete and Exception are plain auto-properties that DoIt itself never sets.
 */
using System;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public class CloseOperation : IFastFileWriterOperation
    {
        #region IFastFileWriterOperation Members

        public bool IsWaiting
        {
            get;
            set;
        }

        public bool IsComplete
        {
            get;
            set;
        }

        public Exception Exception
        {
            get;
            set;
        }

        public void DoIt(FastFileWriter cw)
        {
            cw.CloseInternal();
        }
        #endregion
    }
}
