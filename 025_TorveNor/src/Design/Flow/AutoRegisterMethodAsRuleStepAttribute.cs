using System;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Indicates that the method should be automatically registered as a decision step. This means that the method will be displayable 
	/// in the editor for the rule flow. This will override <see cref="AutoRegisterMethodsAsRuleStepsAttribute"/>
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class AutoRegisterMethodAsRuleStepAttribute : AutoRegisterElementAttribute
	{
        /// <summary>
        /// Gets the categories where the method is to be registered in the rule flow editor.
        /// </summary>
        public String[] Category
        {
            // Null when built through the name-only constructor, an empty array when built through
            // the parameterless one.
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the method as it should be registered in the rule flow editor.
        /// </summary>
        public String Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Instantiates a new instance of AutoRegisterMethodAsRuleStepAttribute
        /// </summary>
        public AutoRegisterMethodAsRuleStepAttribute() : this(String.Empty, new String[] {})
        {
        }

        /// <summary>
        /// Instantiates a new instance of AutoRegisterMethodAsRuleStepAttribute
        /// </summary>
        /// <param name="name"></param>
        public AutoRegisterMethodAsRuleStepAttribute(String name) : this(name, null)
        {
        }

        /// <summary>
        /// Instantiates a new instance of AutoRegisterMethodAsRuleStepAttribute
        /// </summary>
        /// <param name="category"></param>
        public AutoRegisterMethodAsRuleStepAttribute(String[] category) : this(String.Empty, category)
        {
        }

        /// <summary>
        /// Instantiates a new instance of AutoRegisterMethodAsRuleStepAttribute
        /// </summary>
        /// <param name="name"></param>
        /// <param name="category"></param>
        public AutoRegisterMethodAsRuleStepAttribute(String name, String[] category)
        {
            this.Name = name;
            this.Category = category;
        }

	}
}
