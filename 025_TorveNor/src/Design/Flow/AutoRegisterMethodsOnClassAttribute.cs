using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Indicates that all the methods in the class are auto register.
    /// They will only be registered if the auto register attribute is applied to the methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterMethodsOnClassAttribute : AutoRegisterElementAttribute
    {
        string[] categories;
        bool autoRegisterMethods = false;

        /// <summary>
        /// Agent registration is off unless set through the named property on the attribute usage.
        /// </summary>
        public AutoRegisterMethodsOnClassAttribute()
        {
            this.RegisterForAgents = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="autoRegisterMethods">Indicates that the methods should be automatically registered</param>
        /// <param name="categories">The categories the individual methods should be auto register in</param>
        public AutoRegisterMethodsOnClassAttribute(bool autoRegisterMethods, params string[] categories) : this()
        {
            this.autoRegisterMethods = autoRegisterMethods;
            this.categories = categories;
        }

        public bool AutoRegisterMethods
        {
            get { return autoRegisterMethods; }
        }
        
        /// <summary>
        /// Indicates whether to register the static methods in the class as agent steps.  Agent steps require that you are licensed to use agents.
        /// </summary>
        public bool RegisterForAgents
        {
            get; set;
        }

        public string[] Categories
        {
            get { return this.categories; }
        }
    }
}
