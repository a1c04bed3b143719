/*
 * Hides a property or field depending on the Boolean value of another named property;
 * AllowMultiple lets one member carry several such conditions.
 */
using System;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class BooleanPropertyHiddenAttribute : PropertyHiddenByValueAttribute
    {
        /// <summary>
        /// When no value is given, true is used as visibleValue.
        /// </summary>
        public BooleanPropertyHiddenAttribute(string property)
            : this(property, true)
        {
        }
        public BooleanPropertyHiddenAttribute(string property, bool visibleValue)
            : base(property, visibleValue, true)
        {
        }
    }
}
