using System;
using System.Reflection;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// This attribute will hide the property if the referenced property matches the test value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class PropertyHiddenByValueComparableAttribute : ConditionalPropertyHiddenAttribute
    {
        /// <summary>
        /// Creates a hidden by value attribute.
        /// </summary>
        /// <param name="property">The property to test the value of</param>
        /// <param name="testValue">The test value at which to cause the property to be hidden.</param>
        /// <param name="typeOfComparison">Specifies what comparison should happen (Greater Than, Less Than, Equal to etc.)</param>
        public PropertyHiddenByValueComparableAttribute(string property, object testValue, ComparisonType typeOfComparison)
            : base(new string[] { property })
        {
            // The test value is checked once here, so IsHidden can compare without casting again.
            // Null is not IComparable and throws.
            if (testValue is IComparable)
                this.testValue = (IComparable)testValue;
            else
                throw new Exception("testValue must be IComparable");
            this.typeOfComparison = typeOfComparison;
        }

        IComparable testValue;
        ComparisonType typeOfComparison;

        public override bool IsHidden(object target, MemberInfo info)
        {
            // As with the equality form, a failed lookup hides the property rather than throwing.
            if (target == null || DependsOn == null || DependsOn.Length != 1)
                return true;

            MemberInfo[] members = target.GetType().FindMembers(MemberTypes.Property | MemberTypes.Field,
                                                                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                                                                delegate(MemberInfo m, Object c) { 
                                                                    return (m.Name == (string)c) && ((m is PropertyInfo) || (m is FieldInfo)); }, 
                                                                DependsOn[0]);
            if (members == null || members.Length != 1)
                return true;

            DataMemberAccessor accessor = new DataMemberAccessor(members[0], true);
            // The referenced member's declared type must be IComparable, or this throws on every
            // evaluation.
            if (!typeof(IComparable).IsAssignableFrom(accessor.DataType))
                throw new Exception(string.Format("Property type '{0}' is not IComparable", accessor.DataType));
            IComparable myValue = (IComparable)accessor.GetValue(target);
            // if both are not null, then do a compareTo, otherwise do an "Equals" to handle properly checking for null
            bool result = myValue != null && testValue != null ? myValue.CompareTo(testValue) == (int)typeOfComparison : myValue == null && testValue == null; 
            return result;
        }


        public override bool IsHiddenInMapping()
        {
            return false;
        }

    }
}
