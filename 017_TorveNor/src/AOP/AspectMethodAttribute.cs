/*
 * Defines the data an interception attribute sees around a method call, and the two hooks a
 * subclass must implement. BeforeInvoke receives a BeforeInvokeData snapshot of the target, method
 * name, parameters, method kind, member metadata and call stack depth. It answers with
 * BeforeMethodInstructions, which says whether to run the method or return a supplied result
 * instead. AfterInvoke receives AfterInvokeData with the same facts plus the result and the
 * elapsed time. Both data classes carry the same kind of AspectParameter array, where each entry
 * holds a parameter's name, value, declared type and ref/out flags.
 */
using System;
using System.Reflection;

namespace TorveNor.AOP
{
    public class AspectParameter
    {
        /// <summary>
        /// Every member has a public setter, so code holding an AspectParameter can change its
        /// value or flags in place.
        /// </summary>
        private string name;
        private object value;
        private bool refParm;
        private bool outputParm;
		private Type paramType;

        /// <summary>
        /// Leaves ParamType null and both RefParm and OutputParm false.
        /// </summary>
        public AspectParameter(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public AspectParameter(string name, object value, Type paramType, bool refParm, bool outputParm)
        {
            this.name = name;
            this.value = value;
            this.refParm = refParm;
            this.outputParm = outputParm;
            this.paramType = paramType;
        }

        public Type ParamType
        {
            get { return paramType; }
            set { paramType = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Object Value
        {
            // In the getter, value names the field; in the setter below it names the incoming
            // value, so the field has to be reached through this.
            get { return value; }
            set { this.value = value; } 
        }

        public bool RefParm
        {
            get { return refParm; }
            set { refParm = value; }
        }

        public bool OutputParm
        {
            get { return outputParm; }
            set { outputParm = value; }
        }
    }

    public abstract class AspectMethodAttribute : System.Attribute
    {
        /// <summary>
        /// The two constructors encode the two possible answers. The parameterless one means run
        /// the method (RunMethod true, ReturnResult null). The one-argument one means skip it and
        /// use the given object, so new BeforeMethodInstructions(null) skips the method with a null
        /// result.
        /// </summary>
        public class BeforeMethodInstructions
        {
            public BeforeMethodInstructions()
            {
                RunMethod = true;
                ReturnResult = null;
            }

            public BeforeMethodInstructions(Object returnResult)
            {
                RunMethod = false;
                ReturnResult = returnResult;
            }

            public bool RunMethod { get; set; }
            public Object ReturnResult { get; set; }
        }

        /// <summary>
        /// Every member is read-only after construction, but Parms returns the array itself, so the
        /// AspectParameter entries inside it can still be modified.
        /// </summary>
        public class BeforeInvokeData
        {
            private object methodTarget;
            private string methodName;
            private AspectParameter[] parms;
            private MethodType methodType;
            private MemberInfo methodInfo;
            private int callStackDepth;

            public BeforeInvokeData(object methodTarget, string methodName, AspectParameter[] parms, MethodType methodType, MemberInfo methodInfo, int callStackDepth)
            {
                this.methodTarget = methodTarget;
                this.methodName = methodName;
                this.parms = parms;
                this.methodType = methodType;
                this.methodInfo = methodInfo;
                this.callStackDepth = callStackDepth;
            }

            public int CallStackDepth
            {
                get { return callStackDepth; }
            }

            public object MethodTarget { get { return methodTarget; } }
            public string MethodName { get { return methodName; } }
            public AspectParameter[] Parms { get { return parms; } }
            public MethodType MethodType { get { return methodType; } } 
            public MemberInfo MethodInfo { get { return methodInfo; } } 
        }

        /// <summary>
        /// Unlike BeforeInvokeData, ResultValue and CallStackDepth have setters, so the result held
        /// here can be overwritten; every other member is fixed at construction.
        /// </summary>
        public class AfterInvokeData
        {
            private object methodTarget;
            private string methodName;
            private Object resultValue;
            private AspectParameter[] parms;
            private MethodType methodType;
            private TimeSpan timeTaken;
            private MemberInfo methodInfo;
            private int callStackDepth;

            public AfterInvokeData(object methodTarget, string methodName, object resultValue, AspectParameter[] parms, MethodType methodType, TimeSpan timeTaken, MemberInfo methodInfo, int callStackDepth)
            {
                this.methodTarget = methodTarget;
                this.methodName = methodName;
                this.resultValue = resultValue;
                this.parms = parms;
                this.methodType = methodType;
                this.timeTaken = timeTaken;
                this.methodInfo = methodInfo;
                this.callStackDepth = callStackDepth;
            }

            public int CallStackDepth
            {
                get { return callStackDepth; }
                set { callStackDepth = value; }
            }

            public object MethodTarget { get { return methodTarget; } }
            public string MethodName { get { return methodName; } }
            public Object ResultValue { get{ return resultValue;} set { resultValue = value; } }
            public AspectParameter[] Parms { get { return parms; } }
            public MethodType MethodType { get { return methodType; } }
            public TimeSpan TimeTaken { get { return timeTaken; } }
            public MemberInfo MethodInfo { get { return methodInfo; } }
        }

        public abstract BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData);

		public abstract void AfterInvoke(AfterInvokeData afterInvokeData);
    } 
}
