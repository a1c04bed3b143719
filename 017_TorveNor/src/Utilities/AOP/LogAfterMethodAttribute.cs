/*
 * Aspect attributes for call logging. LogMethodException logs thrown exceptions except
 * InitializationInProgressException. LogBeforeMethodAttribute keeps a per-thread nesting count and
 * logs method entry at debug level, sending the outermost call to a separate logger instance.
 * LogAfterMethodAttribute logs each call's duration at debug level and warns about calls slower
 * than the configured threshold, followed by their parameter values. The file also declares
 * parameterless marker attributes that other code can check for.
 */
using TorveNor.AOP;

using System;
using System.Reflection;
using System.Threading;
using TorveNor.Design.Properties;
using System.Linq;

namespace TorveNor.Utilities.AOP
{
	public class LogMethodException: AspectOnExceptionMethodAttribute
	{
		private static Log l = new Log("AOP");
		
		public override void OnException(OnExceptionData onExceptionData)
		{
			// The exact-type comparison means subclasses of InitializationInProgressException are
			// still logged.
			if (onExceptionData.Exception.GetType() != typeof(ServiceLayer.InitializationInProgressException))
				l.Error(onExceptionData.Exception, "After Method " + onExceptionData.MethodName);
		}
	}

    public class LogBeforeMethodAttribute : AspectMethodAttribute
    {
        
        /// <summary>
        /// ThreadStatic gives each thread its own counter, starting from the default of zero.
        /// </summary>
        [ThreadStatic]
        private static int callCount = 0;
        
        private static Log lInitial = new Log("AOP");

        private static Log l = new Log("AOP");

        /// <summary>
        /// Only the calling thread's counter is reset.
        /// </summary>
        public static void Clear()
        {
            callCount = 0;
        }
        
        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            // The counter changes even when debug logging is off, so depth stays correct if
            // logging is turned on mid-call. Every BeforeInvoke must be matched by an AfterInvoke,
            // or the count drifts.
            callCount++;
            if (l.IsDebugEnabled)
            {
                // A count of 1 marks the outermost intercepted call on this thread; nested calls
                // see 2 or more.
                if (callCount == 1)
                    lInitial.Debug("Running Method " + beforeInvokeData.MethodName + "  Class: " + beforeInvokeData.MethodTarget.GetType().Name);
                else
                    l.Debug("Running Method " + beforeInvokeData.MethodName + "  Class: " + beforeInvokeData.MethodTarget.GetType().Name);
            }

            return null;
        }

        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
            callCount--;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class DoNotLogParametersAttribute : Attribute
    {
    }

    public class LogAfterMethodAttribute : AspectMethodAttribute
    {
        private static Log log = new Log("API Profiling");
        private static Log l = new Log("AOP");

        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            return null;
        }

        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
            if (l.IsDebugEnabled)
                l.Debug(Thread.CurrentThread.ManagedThreadId + " - After Method " + afterInvokeData.MethodName + "(" + afterInvokeData.TimeTaken + ")");

            // A threshold of -1 disables the slow-call warning.
            if (ServiceLayer.Settings.GetSettings().LogAPICallsTakingMoreThanSeconds != -1)
            {
                // The comparison is strict: with a threshold of 5, a 6.2-second call is warned
                // about, but a call of exactly 5.0 seconds is not.
                if (afterInvokeData.TimeTaken.TotalSeconds > ServiceLayer.Settings.GetSettings().LogAPICallsTakingMoreThanSeconds)
                {
                    log.Warn(string.Format(
                        Thread.CurrentThread.ManagedThreadId + " - API Call: {0} [{1}] took: {2}  call stack depth {3}",
                        afterInvokeData.MethodName, afterInvokeData.MethodTarget.GetType().Name,
                        afterInvokeData.TimeTaken, afterInvokeData.CallStackDepth));

                    object[] attrs = afterInvokeData.MethodInfo.GetCustomAttributes(false);
                    // Parameter values are written only when the method has no custom attributes
                    // at all; when any attribute is present, this branch writes nothing.
                    if (attrs != null && attrs.Length > 0)
                    {
                        Attribute attr = (Attribute) attrs.FirstOrDefault(x => x.GetType() == typeof(DoNotLogParametersAttribute));
                    }
                    else
                    {
                        if (afterInvokeData.Parms != null)
                        {
                            foreach (AspectParameter parm in afterInvokeData.Parms)
                            {
                                try
                                {
                                    // Each parameter is logged at debug level. An exception from a
                                    // value's ToString is swallowed so the remaining parameters
                                    // still get logged.
                                    log.Debug("{0} = {1}", parm.Name, parm.Value == null ? "null" : parm.Value.ToString());
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

namespace TorveNor.Utilities.AOP.Impl
{
    /// <summary>
    /// Marker attribute with no members; its meaning comes entirely from code that checks for it.
    /// </summary>
    public class DoNotTranslateDateAttribute : Attribute
    {
    }
}
