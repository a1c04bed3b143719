namespace TorveNor.Design.Properties
{
    using System;
    using Extendable;

    /// <summary>
    /// Abstract RuleAttribute solely to identify whether or not a property is required for a given object.
    /// </summary>
    public abstract class AbstractPropertyRequiredAttribute : RuleAttribute
    {
        /// <summary>
        /// Passed unchanged into every ValidationIssue this rule raises.
        /// </summary>
        private string breakMessage;
        /// <summary>
        /// Gets whether or not the property is required for the given object.
        /// </summary>
        /// <param name="owner">The object instance to check.</param>
        /// <returns>True if the property is required, otherwise false.</returns>
        public abstract bool IsRequired(object owner);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="breakMessage">The message to display if not valid</param>
        protected AbstractPropertyRequiredAttribute(string breakMessage)
            : base()
        {
            this.breakMessage = breakMessage;
        }


        /// <summary>
        /// Runs the rule to check for required fields
        /// </summary>
        /// <param name="name">The name of the property to run the validation on</param>
        /// <param name="owningObject">The object that owns the property</param>
        /// <param name="value">The value of the attribute</param>
        /// <returns></returns>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            // When IsRequired is false, no value check is done at all and null is returned.
            if (IsRequired(owningObject))
            {
                // The checks below return at the first failure, so at most one issue is raised per
                // call.
                if (value == null)
                {
                    return new ValidationIssue[]
                    {
                        new ValidationIssue(owningObject, this.breakMessage, (string)null, BreakLevel.Fatal, name)
                    };
                }

                // Strings made only of whitespace count as missing, for example "   ".
                if (value is string && (string.IsNullOrEmpty(value as string) || string.IsNullOrEmpty((value as string).Trim())))
                {
                    return new ValidationIssue[]
                    {
                        new ValidationIssue(owningObject, this.breakMessage, (string)null, BreakLevel.Fatal, name)
                    };
                }

                // Arrays count as missing when ArrayUtilities.IsEmpty says so. Other collections
                // are not checked here.
                if (value is Array && Utilities.ArrayUtilities.IsEmpty((Array)value))
                {
                    return new ValidationIssue[]
                    {
                        new ValidationIssue(owningObject, this.breakMessage, (string)null, BreakLevel.Fatal, name)
                    };
                }
            }

            // Null, not an empty array, means the value passed.
            return null;
        }
    }

    /// <summary>
    /// This is the the generic "this value is required" rule.
    /// </summary>
    public class RequiredPropertyAttribute : AbstractPropertyRequiredAttribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="breakMessage">The message shown to the user if the field is missing</param>
        public RequiredPropertyAttribute(string breakMessage)
            : base(breakMessage)
        { }

        /// <summary>
		/// Indicates if this property is required
		/// </summary>
		/// <param name="owner">The owner</param>
		/// <returns>Returns the required state</returns>
		public override bool IsRequired(object owner)
		{
			// Always required, whatever the owner.
			return true;
		}

	}
}
