/*
 * Defines two flow exception types built on LoggedException. ContinueNotAllowedException puts a
 * fixed bracketed tag in front of any message it is given, so logged text names the type.
 * NonCatchableFlowException passes its message unchanged, but first unwraps the inner exception
 * with GetFirstNonReflectionException before storing it.
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    public class ContinueNotAllowedException : LoggedException
    {
        private const string FLOW_RESTART_NOT_ALLOWED = "[ContinueNotAllowedException] ";

        public ContinueNotAllowedException()
        {
        }

        public ContinueNotAllowedException(string message)
            : base(FLOW_RESTART_NOT_ALLOWED + message)
        {
        }

        public ContinueNotAllowedException(string message, Exception innerException)
            : base(FLOW_RESTART_NOT_ALLOWED + message, innerException)
        {
        }
    }

    public class NonCatchableFlowException : LoggedException
    {
        public NonCatchableFlowException()
        { }

        public NonCatchableFlowException(string message)
            : base(message)
        { }

        public NonCatchableFlowException(string message, Exception innerException)
            : base(message, innerException.GetFirstNonReflectionException())
        { }
    }
}
