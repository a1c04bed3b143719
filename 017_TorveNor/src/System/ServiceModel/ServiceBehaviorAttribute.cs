/*
 * Behavior settings attribute with defaults of per-session instancing, single concurrency,
 * synchronization context on, automatic session shutdown on, and exception details in faults off.
 * In the code shown it only stores these values.
 */
namespace System.ServiceModel {
    using System;

    [AttributeUsageAttribute(AttributeTargets.All, AllowMultiple = true)]
    public class ServiceBehaviorAttribute : Attribute
    {
        bool _includeExceptionDetailInFaults;
        
        public bool IncludeExceptionDetailInFaults
        {
            get { return _includeExceptionDetailInFaults; }
            set { _includeExceptionDetailInFaults = value; }
        }

        public InstanceContextMode InstanceContextMode { get; set; } = InstanceContextMode.PerSession;

        public ConcurrencyMode ConcurrencyMode { get; set; } = ConcurrencyMode.Single;

        public bool UseSynchronizationContext { get; set; } = true;

        public bool AutomaticSessionShutdown { get; set; } = true;
    }
}
