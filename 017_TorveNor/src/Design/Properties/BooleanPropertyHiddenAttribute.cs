using System;
using TorveNor.Design.Properties.Attributes.Internal;

namespace TorveNor.Design.Properties
{
    /// <summary>
	/// This property can be hidden based on whether or not another boolean property is true.
	/// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class BooleanPropertyHiddenAttribute : PropertyHiddenByValueAttribute
    {
		/// <summary>
		/// With one argument the property is visible when the named boolean property is true.
		/// </summary>
		public BooleanPropertyHiddenAttribute(string property) : this(property, true) { }

        /// <summary>
        /// The third base argument is always true for this attribute, whatever visibleValue is.
        /// </summary>
        public BooleanPropertyHiddenAttribute(string property, bool visibleValue)
            : base(property, visibleValue, true)
        {
        }
            
	}
}
