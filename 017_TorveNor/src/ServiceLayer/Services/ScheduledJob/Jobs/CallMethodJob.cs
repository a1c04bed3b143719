/*
 * Runs one named public method without parameters each time the scheduler calls RunScheduledItem.
 * The class is found by full name, and the method is then searched among its static and instance
 * members. An instance method gets a fresh object for every run. The two names are the only state,
 * marked WritableValue so they are persisted with the job, and a missing type or method fails the
 * run with a LoggedException.
 */
using System;
using System.Reflection;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Scheduled job that calls a public method without parameters: a static one, or one of a new
    /// instance of the class.
    /// </summary>
    [ValidationRules]
    [Writable]
    public class CallMethodJob : IScheduledItem
    {
        private Log log = new Log("Scheduled Job");

        [WritableValue]
        private string className;
        [WritableValue]
        private string methodName;

        public CallMethodJob(string className, string methodName)
        {
            this.className = className;
            this.methodName = methodName;
        }

        public CallMethodJob()
        {}

        [PropertyClassification(new string[] { "Method Job Information" }, "Class Name", 0)]
        [RequiredProperty("ClassName is Required Field")]
        public string ClassName
        {
            get { return className; }
            set { className = value; }
        }

        [PropertyClassification(new string[] { "Method Job Information" }, "Method Name", 1)]
        [RequiredProperty("MethodName is Required Field")]
        public string MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }

        public void RunScheduledItem()
        {
            log.Debug("Invoking method {0}.{1}", className, methodName);
            // A name that matches no type gives null here, and the check below turns it into a
            // failure before GetMethod is reached.
            Type type = TypeUtilities.FindTypeByFullName(className, true);
            if (type == null)
                throw new LoggedException("Type is not found: " + className);
            // Type.EmptyTypes limits the match to overloads without parameters, so with Foo() and
            // Foo(int) only Foo() is found; Static plus Instance lets either kind match.
            MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method == null)
                throw new LoggedException(string.Format("Method {0} without parameters is not found on {1}", methodName, className));
            // A static method is invoked with a null target. An instance method needs a public
            // parameterless constructor on the class, and a new object is built on every run, so
            // no instance state carries over between runs.
            method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), null);
        }

        public override string ToString()
        {
            return string.Format("CallMethodJob: {0}.{1}", className, methodName);
        }

        public string ShortTypeName { get { return "Method Job"; } }
        public bool IsHidden { get { return false; } }
    }
}
