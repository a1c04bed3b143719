/*
 * Attribute that allows every instance type except the ones listed. It builds the complement of
 * the listed values and hands it to RestrictServerTypeAttribute, which performs the check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Allows all server types that are not defined in this contstructor
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Interface, AllowMultiple = false)]
    public class RestrictServerTypeExceptAttribute : RestrictServerTypeAttribute
    {
        /// <summary>
        /// Restricts the method except for the server types specified to exclude
        /// </summary>
        /// <param name="nonNonAllowedInstancesTypes"></param>
        public RestrictServerTypeExceptAttribute(params InstanceType[] nonNonAllowedInstancesTypes) : base(GetAbsComplement(nonNonAllowedInstancesTypes))
        {
        }

        /// <summary>
        /// This runs before the base constructor, so the base stores only the complement.
        /// </summary>
        private static InstanceType[] GetAbsComplement(params InstanceType[] instancesTypes)
        {
            List<InstanceType> complement = new List<InstanceType>();
            // Every defined InstanceType value is enumerated. For example, if the values are A, B
            // and C and B is excluded, the result is A and C.
            var enumValues = Enum.GetValues(typeof(InstanceType));
            foreach (InstanceType enumValue in enumValues)
            {
                // Excluding nothing gives every value, and excluding every value gives an empty
                // list, which blocks the method on all instances.
                if (!instancesTypes.Contains(enumValue))
                {
                    complement.Add(enumValue);
                }
            }
            return complement.ToArray();
        }
    }
}
