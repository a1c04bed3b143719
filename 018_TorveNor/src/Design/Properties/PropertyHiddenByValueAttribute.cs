using System;
using System.Reflection;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// This attribute will hide the property if the referenced property matches the test value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class PropertyHiddenByValueAttribute : ConditionalPropertyHiddenAttribute
    {
        object testValue;
        bool propertyHiddenIfValuesMatch;
        public PropertyHiddenByValueAttribute(string property)
            : this(property, null, false)
        {
        }
        /// <summary>
        /// Creates a hidden by value attribute.
        /// </summary>
        /// <param name="property">The property to test the value of</param>
        /// <param name="testValue">The test value at which to cause the property to be hidden.</param>
        /// <param name="propertyHiddenIfValuesMatch">Whether to hide property if the current value of the property to test is equal or not equal to the testValue.</param>
        public PropertyHiddenByValueAttribute(string property, object testValue, bool propertyHiddenIfValuesMatch)
            : base(new string[] { property })
        {
            this.testValue = testValue;
            this.propertyHiddenIfValuesMatch = propertyHiddenIfValuesMatch;
        }
        /// <summary>
        /// Any lookup problem, such as a null target, a dependency count other than one, or a
        /// member not found or found more than once, makes the property hidden.
        /// </summary>
        public override bool IsHidden(object target, MemberInfo info)
        {
            if (target == null || DependsOn == null || DependsOn.Length != 1)
                return true;
            MemberInfo[] members = target.GetType().FindMembers(MemberTypes.Property | MemberTypes.Field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, delegate(MemberInfo m, Object c) { return (m.Name == (string)c) && ((m is PropertyInfo) || (m is FieldInfo)); }, DependsOn[0]);
            if (members == null || members.Length != 1)
                return true;

            DataMemberAccessor accessor = new DataMemberAccessor(members[0], true);
            object myValue = accessor.GetValue(target);
            // Uses object.Equals, so a null test value matches a null current value. The
            // single-argument constructor relies on this, since it hides the property when the
            // referenced value is not null.
            bool valuesMatch = object.Equals(myValue,testValue);
            // When propertyHiddenIfValuesMatch is true, the property is hidden on a match. When it
            // is false, the property is hidden on a mismatch.
            return propertyHiddenIfValuesMatch == valuesMatch;
        }


        public override bool IsHiddenInMapping()
        {
            return false;
        }

    }
}
