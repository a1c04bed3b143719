using System;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// An attribute that can be applied to a method to automatically register the method as an IRuleStep when all assemblies are loaded.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Method)]
    public sealed class AutoRegisterMethodAsRuleStepAttribute : AutoRegisterElementAttribute
    {
        /// <summary>
        /// The category path for this method. Category paths are in the format of "/Top/Next/Next".
        /// This will default to the containing class's category values.
        /// </summary>
        public string[] Category { get; private set; }
        /// <summary>
        /// The name of the method displayed in the UI. If this is left empty or null, it is determined based off the method name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Creates a new AutoRegisterMethodAsRuleStepAttribute with empty string name and empty string array category.
        /// </summary>
        public AutoRegisterMethodAsRuleStepAttribute() : this(string.Empty, new string[0]) { }

        /// <summary>
        /// Creates a new AutoRegisterMethodAsRuleStepAttribute with a given name and null category.
        /// </summary>
        /// <param name="name">The name of the method displayed in the UI. If this is left empty or null, it is determined based off the method name.</param>
        public AutoRegisterMethodAsRuleStepAttribute(string name) : this(name, null) { }

        /// <summary>
        /// Creates a new AutoRegisterMethodAsRuleStepAttribute with empty string name and a given category.
        /// </summary>
        /// <param name="category">The category path of for this method. Category paths are in the format of "/Top/Next/Next".</param>
        public AutoRegisterMethodAsRuleStepAttribute(string[] category) : this(string.Empty, category) { }

        /// <summary>
        /// Creates a new AutoRegisterMethodAsRuleStepAttribute given the name and category.
        /// </summary>
        /// <param name="name">The name of the method displayed in the UI. If this is left empty or null, it is determined based off the method name.</param>
        /// <param name="category">The category path of for this method. Category paths are in the format of "/Top/Next/Next".
        /// By default, the category is the attribute applied to the class containing this method.</param>
        public AutoRegisterMethodAsRuleStepAttribute(string name, string[] category)
        {
            // Name may be null or empty, in which case the registering class derives the display
            // name from the method name.
            this.Name = name;
            // Category may be null; the single-name constructor passes null, while the
            // parameterless one passes an empty array, and the class attribute's categories are
            // used for either.
            this.Category = category;
        }
    }
}
