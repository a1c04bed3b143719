namespace TorveNor.Design.Properties
{
    #region

    using System;
    using System.Linq;
    using System.Reflection;
    using Attributes;
    using Attributes.CoreImpl;
    using Utilities.Data;

    #endregion

    /// <summary>
    /// Attribute specifying this property should be hidden from editor based on the value of another property and the typeOfComparison
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited=true)]
    public class PropertyHiddenByValueComparableAttribute : ConditionalPropertyHiddenAttribute
    {
        /// <summary>
        /// The constructor refuses non-IComparable values, so this field is never null after
        /// construction.
        /// </summary>
        private System.IComparable testValue;
        /// <summary>
        /// The enum value is compared directly to the CompareTo result, so its members must equal
        /// -1, 0 or 1 to ever match.
        /// </summary>
        private ComparisonType typeOfComparison;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyHiddenByValueComparableAttribute"/> class.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="testValue">The test value.</param>
        /// <param name="typeOfComparison">Type of the comparison.</param>
        /// <exception cref="System.Exception">testValue must be IComparable</exception>
        public PropertyHiddenByValueComparableAttribute(string property, object testValue, ComparisonType typeOfComparison) : base(new string[] { property })
        {
            //Make sure test value is IComparable or at least can be cast into an IComparable
            if (testValue is System.IComparable)
                this.testValue = (System.IComparable)testValue;
            else
                throw new System.Exception("testValue must be IComparable");
            // Set only when the test value check passed, because the check throws otherwise.
            this.typeOfComparison = typeOfComparison;
        }

        /// <summary>
        /// Determines if the property is hidden
        /// </summary>
        /// <param name="target">The target object (can be null).</param>
        /// <param name="info">The info.</param>
        /// <returns>
        /// The hiddenness of the property
        /// </returns>
        /// <remarks>
        /// True if hidden, false if not.
        /// </remarks>
        public override bool IsHidden(object target, MemberInfo info)
        {
            //As long as these arguments exist, we have a shot to check for "isHidden"
            if (target != null && DependsOn != null && DependsOn.Length == 1)
            {
                MemberInfo[] matches = target.GetType().FindMembers(MemberTypes.Property | MemberTypes.Field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, new MemberFilter((m, c) => m.Name == (string)c && (m is PropertyInfo || m is FieldInfo)), DependsOn[0]);
                //Only run this if we get a match, otherwise the property stays hidden
                if (matches != null && matches.Length == 1)
                {
                    //Fetch the property from the target dependson object and check against the propertyVal
                    DataMemberAccessor dependendsOnDataMemberAccessor = new DataMemberAccessor(matches[0], true);

                    //Make sure the type of the property that we're testing against is IComparable
                    if (!typeof(System.IComparable).IsAssignableFrom(dependendsOnDataMemberAccessor.DataType))
                        throw new Exception(string.Format("Property type '{0}' is not IComparable", dependendsOnDataMemberAccessor.DataType));
                    //Get the property value and return true or false based upon testValue and comparision type
                    System.IComparable propVal = (System.IComparable)dependendsOnDataMemberAccessor.GetValue(target);
                    // The result depends on the sign of CompareTo, for example a property value of
                    // 5 against a test value of 3 gives a positive result.
                    bool isHidden;
                    // testValue is never null after construction, so a null property value always
                    // gives false, meaning the property is visible.
                    if (propVal != null && testValue != null)
                        isHidden = propVal.CompareTo(testValue) == (int)typeOfComparison;
                    else
                        isHidden = propVal == null && testValue == null;
                    // Any CompareTo result other than exactly -1, 0 or 1 never equals the
                    // comparison type, so the property then stays visible.
                    return isHidden;
                }
            }

            // With no target, no single dependency, or not exactly one match, the property stays
            // hidden.
            return true;
        }

        /// <summary>
        /// Determines whether [is hidden in mapping].
        /// </summary>
        /// <returns></returns>
        public override bool IsHiddenInMapping()
        {
            // Conditional hiding applies only in the editor and never in mapping.
            return false;
        }

    }

    /// <summary>
    /// Attribute specifying this property should be hidden from editor based on the value of another property
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class PropertyHiddenByValueAttribute : ConditionalPropertyHiddenAttribute
    {
        /// <summary>
        /// Null is allowed. The one-argument constructor tests against null.
        /// </summary>
        private object testValue;
        /// <summary>
        /// With the one-argument constructor this is false, so the property is hidden while the
        /// other value is not null.
        /// </summary>
        private bool propertyHiddenIfValuesMatch;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="property">The property</param>
		public PropertyHiddenByValueAttribute(string property) : this(property, null, false)
		{
		}

		/// <summary>
		/// The property is shown only while the other property has the test value, and hidden
		/// otherwise.
		/// </summary>
		/// <param name="property">The property</param>
		/// <param name="testValue">The value at which the property is shown.</param>
		public PropertyHiddenByValueAttribute(string property, object testValue) : this(property, testValue, false)
		{
		}

		/// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="testValue">The test value.</param>
        /// <param name="hidden">if set to <c>true</c> the property is hidden while the values match.</param>
        public PropertyHiddenByValueAttribute(string property, object testValue, bool hidden) : base(new string[] { property })
        {
            // Any value is accepted here, including null.
            this.testValue = testValue;
            this.propertyHiddenIfValuesMatch = hidden;
        }

        /// <summary>
        /// Determines if the property is hidden
        /// </summary>
        /// <param name="target">The target object (can be null).</param>
        /// <param name="info">The info.</param>
        /// <returns>
        /// The hiddenness of the property
        /// </returns>
        /// <remarks>
        /// True if hidden, false if not.
        /// </remarks>
        public override bool IsHidden(object target, MemberInfo info)
        {
            //As long as these arguments exist, we have a shot to check for "isHidden"
            if (target != null && DependsOn != null && DependsOn.Length == 1)
            {
                MemberInfo[] matches = target.GetType().FindMembers(MemberTypes.Property | MemberTypes.Field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, new MemberFilter((m, c) => m.Name == (string)c && (m is PropertyInfo || m is FieldInfo)), DependsOn[0]);
                //Only run this if we get a match, otherwise the property stays hidden
                if (matches != null && matches.Length == 1)
                {
                    //Fetch the property from the target dependson object and check against the propertyVal
                    DataMemberAccessor dependendsOnDataMemberAccessor = new DataMemberAccessor(matches[0], true);

                    // object.Equals compares by value for boxed primitives and treats two nulls as
                    // equal.
                    bool valuesMatch = object.Equals(dependendsOnDataMemberAccessor.GetValue(target), testValue);
                    // When the values match, the result is the flag. When they differ, it is the
                    // inverse of the flag.
                    return this.propertyHiddenIfValuesMatch == valuesMatch;
                }
            }

            // Without a usable target or dependency, the property stays hidden.
            return true;
        }

        /// <summary>
        /// Determines whether [is hidden in mapping].
        /// </summary>
        /// <returns></returns>
        public override bool IsHiddenInMapping()
        {
            // Never hidden in mapping.
            return false;
        }
    }
}
