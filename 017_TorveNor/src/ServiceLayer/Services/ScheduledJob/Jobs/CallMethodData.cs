/*
 * Holds the class name and method name entered for a method job. Each setter raises
 * OnPropertyChanged with the property's name, so listeners on the AbstractJobData base see every
 * edit. Both values are marked required for validation, and no lookup of the class or method
 * happens here.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Settings form for the method job: the class and its public method without parameters.
    /// </summary>
    [ValidationRules]
    public class CallMethodData : AbstractJobData
    {
        public CallMethodData() { }

        /// <summary>
        /// Sets the Provider inherited from AbstractJobData; the parameterless constructor leaves
        /// it unset.
        /// </summary>
        public CallMethodData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }

        private string className;
        [PropertyClassification(new string[] { "Method Job Information" }, "Class Name", 0)]
        [RequiredProperty("ClassName is Required Field")]
        public string ClassName
        {
            get
            {
                return className;
            }
            set
            {
                className = value;
                // The string must match the property name exactly, or listeners bound to ClassName
                // miss the change.
                OnPropertyChanged("ClassName");
            }
        }

        private string methodName;
        [PropertyClassification(new string[] { "Method Job Information" }, "Method Name", 1)]
        [RequiredProperty("MethodName is Required Field")]
        public string MethodName
        {
            get
            {
                return methodName;
            }
            set
            {
                methodName = value;
                OnPropertyChanged("MethodName");
            }
        }

    }
}
