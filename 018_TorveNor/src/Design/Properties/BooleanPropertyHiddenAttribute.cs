using System;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// An attribute used to conditionally hide a property based
	/// on the value of another property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class BooleanPropertyHiddenAttribute : PropertyHiddenByValueAttribute
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanPropertyHiddenAttribute"/> class.
		/// </summary>
		/// <param name="property">The property.</param>
		public BooleanPropertyHiddenAttribute(string property) : this(property, true) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanPropertyHiddenAttribute"/> class.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="visibleValue">if set to <c>true</c> [visible value].</param>
		public BooleanPropertyHiddenAttribute(string property, bool visibleValue)
            : base(property, visibleValue, true)
        { }
    }
}
