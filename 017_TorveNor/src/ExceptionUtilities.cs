/*
 * Unwraps reflection's TargetInvocationException layers to reach the real exception, and searches
 * an InnerException chain for the first NonCatchableFlowException, returning null when none is
 * found.
 */
using TorveNor.Design.Flow;
using System;
using System.Reflection;
 
namespace TorveNor 
{
	public static class ExceptionUtilities
	{
		public static Exception GetFirstNonReflectionException(this Exception ex)
		{
            // A wrapper with no inner exception is returned as is.
            while (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex;
		}

		public static NonCatchableFlowException GetNonCatchableException(this Exception ex) {
			while (ex != null) {
				// Starts with the given exception, so a top-level match returns at once.
				if (ex is NonCatchableFlowException)
					return ex as NonCatchableFlowException;

				ex = ex.InnerException;
			}
			return null;
		}
	}

}
