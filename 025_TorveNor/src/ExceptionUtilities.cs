/*
 * Extension methods that walk an exception's InnerException chain. One peels off reflection
 * wrappers to reach the exception a late-bound call raised; the other searches the whole chain for
 * a NonCatchableFlowException.
 */
using TorveNor.Design.Flow;
using System;
using System.Reflection;

namespace TorveNor {
    public static class ExceptionUtilities {
        /// <summary>
        /// This returns the first non reflection based exception message.  When Flow elements are executed, they
        /// are called using late-binding which causes them to be wrapped in a TargetInvocationException.  Using this
        /// helper method, we are able to return the true exception thrown by the flow element.
        /// </summary>
        public static Exception GetFirstNonReflectionException(this Exception ex) {
            // Stops at the first exception that is not a TargetInvocationException, or at a
            // wrapper with no inner exception, which is then returned itself; a null ex returns
            // null.
            while (ex is TargetInvocationException && ex.InnerException != null) {
                ex = ex.InnerException;
            }
            return ex;
        }

        /// <summary>
        /// This traverses all inner exceptions and will return any inner exception of type NonCatchableFlowException,
        /// or null if it is not found
        /// </summary>
        public static NonCatchableFlowException GetNonCatchableException(this Exception ex) {
            while (ex != null) {
                // ex itself is checked before its inner exceptions, so the outermost match in the
                // chain wins.
                if (ex is NonCatchableFlowException)
                    return ex as NonCatchableFlowException;
                ex = ex.InnerException;
            }
            return null;
        }
    }
}
