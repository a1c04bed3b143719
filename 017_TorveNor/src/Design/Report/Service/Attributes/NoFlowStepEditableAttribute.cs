/*
 * Marker attribute for properties and fields. Of returns the first instance found on a member,
 * including inherited ones, or null when the member has none.
 */
using System;
using System.Reflection;

namespace TorveNor.Design.Report.Service.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class NoFlowStepEditableAttribute : Attribute
    {
        public static NoFlowStepEditableAttribute Of(MemberInfo mi)
        {
            Attribute[] attributes = Attribute.GetCustomAttributes(mi, typeof(NoFlowStepEditableAttribute), true);

            if (attributes != null && attributes.Length > 0)
                return attributes[0] as NoFlowStepEditableAttribute;

            return null;
        }
    }
}
