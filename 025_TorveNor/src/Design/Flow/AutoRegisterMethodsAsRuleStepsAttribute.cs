using System;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// When placed on a class will register all static methods in the class as decision steps.  But if the method has been disabled with <see cref="ExcludeMethodOnAutoRegisterAttribute"/>
	/// then that method is not registered as a decision step.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AutoRegisterMethodsAsRuleStepsAttribute : AutoRegisterElementAttribute
	{
        /// <summary>
        /// Gets a value indicating if all methods (including private methods) of the class are to be automatically registered
        /// as decision steps.
        /// </summary>
        public Boolean AutoRegisterAllMethods
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value for the categories in which the automatically registered methods are to be displayed in the decision flow editor.
        /// </summary>
        public String[] Categories
        {
            get;
            private set;
        }

        /// <summary>
        /// AutoRegisterMethodsAsRuleStepsAttribute Constructor.
        /// </summary>
        /// <remarks>This constructor sets the underlying value of the <xref href="AutoRegisterAllMethods"/> property to 'false' and the <xref href="Categories"/> to a null string collection</remarks>
        public AutoRegisterMethodsAsRuleStepsAttribute()
        {
        }

        /// <summary>
        /// AutoRegisterMethodsAsRuleStepsAttribute Constructor.
        /// </summary>
        /// <param name="autoRegisterAllMethods" type="System.Boolean">        
        /// A value indicating if all methods (public and private) are to be automatically registered as decision steps.       
        /// </param>
        /// <param name="categories" type="System.String[]">   
        /// An array of strings containing a list of categories into which the registered methods are to be displayed.     
        /// </param>
        public AutoRegisterMethodsAsRuleStepsAttribute(Boolean autoRegisterAllMethods, params String[] categories)
        {
            this.AutoRegisterAllMethods = autoRegisterAllMethods;
            this.Categories = categories;
        }

	}
}
