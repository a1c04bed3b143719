using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Simple attribute that will auto-register the method on the service layer.
    /// WARNING: This registration is rebuilt every time that a rule is registered!
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AutoRegisterMethodAttribute : Attribute
    {
        /// <summary>
        /// A null or empty name means the step name is derived from the method name during class
        /// registration.
        /// </summary>
        private string name;
        private string[] category;
        private bool registerAsDefaultForData;

        /// <summary>
        /// create an attribute for an element
        /// </summary>
        /// <param name="name">the name of the step to register as</param>
        /// <param name="registerAsDefaultForData">whether this value should be registered as the default one for the
        /// return type of the method.</param>
        public AutoRegisterMethodAttribute(string name, bool registerAsDefaultForData = false) : this(name, new string[] { }, registerAsDefaultForData)
        {
        }

        /// <summary>
        /// create an attribute for an element
        /// </summary>
        /// <param name="category">the category to register as this method call into, NOTE: this is checked for old steps and moved everytime the rule is saved</param>
        /// <param name="registerAsDefaultForData">whether this value should be registered as the default one for the
        /// return type of the method.</param>
        public AutoRegisterMethodAttribute(string[] category, bool registerAsDefaultForData = false) : this(string.Empty, category, registerAsDefaultForData)
        {
        }

        /// <summary>
        /// create an attribute for an element
        /// </summary>
        /// <param name="name">the name of the step to register as</param>
        /// <param name="category">the category to register as this method call into, NOTE: this is checked for old steps and moved everytime the rule is saved</param>
        /// <param name="registerAsDefaultForData">whether this value should be registered as the default one for the
        /// return type of the method.</param>
        public AutoRegisterMethodAttribute(string name, string[] category, bool registerAsDefaultForData = false)
        {
            // The category array is stored as passed in, with no null check and no copy.
            this.name = name;
            this.category = category;
            this.registerAsDefaultForData = registerAsDefaultForData;
        }

        /// <summary>
        /// the name of the step to register as
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// the category to register as this method call into, NOTE: this is checked for old steps and moved everytime the rule is saved
        /// </summary>
        public string[] Category
        {
            get { return category; }
        }

        /// <summary>
        /// whether this value should be registered as the default one for the
        /// return type of the method.
        /// </summary>
        public bool RegisterAsDefaultForData
        {
            get { return registerAsDefaultForData; }
        }
    }

    /// <summary>
    /// This forces this method to be registered as a matrix rule step
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AutoRegisterMethodForMatrixRuleAttribute : Attribute
    {
        /// <summary>
        /// This forces this method to be registered as a matrix rule step.
        /// </summary>
        public AutoRegisterMethodForMatrixRuleAttribute()
        {

        }
    }

    /// <summary>
    /// Marker for a method that may throw exceptions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ThrowsExceptionAttribute : Attribute
    {
        /// <summary>
        /// Marker for a method that may throw exceptions.
        /// </summary>
        public ThrowsExceptionAttribute()
        {

        }
    }
}
