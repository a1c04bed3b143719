using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This exception must not be caught by any catch in a Flow.  It Kills everything in the stack regardless of flow interrupt paths.
    /// </summary>
    public class NonCatchableFlowException : Exception
    {
        public NonCatchableFlowException()
            : base()
        {

        }

        public NonCatchableFlowException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// The inner exception is replaced by its first non-reflection cause, so reflection wrapper
        /// exceptions are stripped from the chain.
        /// </summary>
        public NonCatchableFlowException(string message, Exception innerException)
            : base(message, ExceptionUtilities.GetFirstNonReflectionException(innerException))
        {

        }
    }
}
