/*
 * Hides a member based on the value of another property or field of the same object, named by the
 * single entry in DependsOn. That value is compared with a fixed test value, and the member is
 * hidden when the CompareTo outcome equals the configured ComparisonType. Lookup failures hide the
 * member, while a dependency whose type is not IComparable throws. The attribute never hides
 * members in mapping.
 */
using System;
using System.Reflection;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Property|AttributeTargets.Field,AllowMultiple=true)]
    public class PropertyHiddenByValueComparableAttribute : ConditionalPropertyHiddenAttribute
    {
        IComparable testValue;
        ComparisonType typeOfComparison;

        public PropertyHiddenByValueComparableAttribute(string property, object testValue, ComparisonType typeOfComparison)
            : base(new string[] { property })
        {
            // A null testValue is not IComparable, so it throws here as well.
            if (testValue is IComparable)
            {
                this.testValue = (IComparable)testValue;
            }
            else
            {
                throw new LoggedException("testValue must be IComparable");
            }
            this.typeOfComparison = typeOfComparison;
        }

        public override bool IsHidden(object target, MemberInfo info)
        {
            // Hides the member when the target is missing or the attribute does not name exactly
            // one dependency.
            if (target == null || DependsOn == null || DependsOn.Length != 1)
                return true;


            MemberInfo[] members = target.GetType().FindMembers(MemberTypes.Property | MemberTypes.Field,
                BindingFlags.Public |
                BindingFlags.Instance |
                BindingFlags.NonPublic,
    ((m, c) => (m.Name == (string)c && (m is PropertyInfo || m is FieldInfo))), DependsOn[0]);



            // Properties and fields are searched, by exact name; if no member or several are found,
            // the member is hidden.
            if (members == null || members.Length != 1)
                return true;


            DataMemberAccessor accessor = new DataMemberAccessor(members[0], true);
            
            if (!typeof(IComparable).IsAssignableFrom(accessor.DataType))
            {
                throw new LoggedException(String.Format("Property type '{0}' is not IComparable", accessor.DataType));
            }

            // Comparing across types can throw, e.g. int.CompareTo with a boxed long test value
            // raises ArgumentException.
            IComparable currentValue = (IComparable)accessor.GetValue(target);

            bool hidden = false;

            if (currentValue != null && testValue != null)
            {
                // The raw CompareTo result is cast to ComparisonType, so this matches only when
                // that result equals the numeric value of typeOfComparison. For example, a current
                // 5 against a test 3 gives 1 with int.CompareTo.
                hidden = (this.typeOfComparison == (ComparisonType)currentValue.CompareTo(testValue));
            }
            else if (currentValue == null && testValue == null)
            {
                hidden = true;
            }

            // A null current value with a non-null test value leaves hidden false, so the member
            // is shown.
            return hidden;

        }

        public override bool IsHiddenInMapping()
        {
            return false;
        }
    }
}
