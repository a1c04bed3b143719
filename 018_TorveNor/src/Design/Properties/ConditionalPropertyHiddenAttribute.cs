using System;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// An attribute used to conditionally hide a property where the 
	/// condition relates to values of other properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public abstract class ConditionalPropertyHiddenAttribute : AbstractPropertyHiddenAttribute
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionalPropertyHiddenAttribute"/> class.
        /// </summary>
        /// <param name="dependsOn">The names of the properties upon which the validity of this value depends.</param>
        public ConditionalPropertyHiddenAttribute(params string[] dependsOn)
        {
            // The array is stored as passed and may be empty when no names are given.
            this.DependsOn = dependsOn;
        }

		/// <summary>
		/// Gets the names of the properties upon which the checked property depends.
		/// </summary>
		/// <value>The names of the properties upon which the checked property depends.</value>
		public string[] DependsOn { get; private set; }

    }
}
