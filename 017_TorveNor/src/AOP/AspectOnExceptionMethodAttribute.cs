/*
 * Defines an abstract attribute whose subclasses react to an exception raised by a method, through
 * OnException. The nested OnExceptionData carries the call target, method name, parameter array,
 * method kind, member metadata, the exception and the call stack depth. All of these are fixed at
 * construction except CallStackDepth, which has a setter.
 */
using System;
using System.Reflection;

namespace TorveNor.AOP
{
    public abstract class AspectOnExceptionMethodAttribute : System.Attribute, IOnExceptionMethodAttribute
    {
        public class OnExceptionData
        {
            private object methodTarget;
            private string methodName;
            private AspectParameter[] parms;
            private MethodType methodType;
            private MemberInfo methodInfo;
            private Exception exception;
            private int callStackDepth;

            public OnExceptionData(object methodTarget, string methodName, AspectParameter[] parms, MethodType methodType, MemberInfo methodInfo, Exception exception, int callStackDepth)
            {
                this.methodTarget = methodTarget;
                this.methodName = methodName;
                this.parms = parms;
                this.methodType = methodType;
                this.methodInfo = methodInfo;
                this.exception = exception;
                this.callStackDepth = callStackDepth;
            }

            public int CallStackDepth
            {
                get { return callStackDepth; }
                set { callStackDepth = value; }
            }

            public object MethodTarget { get { return methodTarget; } }
            public string MethodName { get { return methodName; } }
            public AspectParameter[] Parms { get { return parms; } }
            public MethodType MethodType { get { return methodType; } }
            public MemberInfo MethodInfo { get { return methodInfo; } }
            public Exception Exception
            {
                get
                {
                    return exception;
                }
            }
        }

        /// <summary>
        /// Returns nothing, so unlike BeforeInvoke there is no instruction or replacement result
        /// that an implementation can pass back through this signature.
        /// </summary>
        public abstract void OnException(OnExceptionData onExceptionData);
    } 
}
