/*
 * Reports whether an ElementType value carries BasicElementTypeAttribute by finding, through
 * reflection, the enum field with that value's name.
 */
using System;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [AttributeUsage(AttributeTargets.Field)]
    public class BasicElementTypeAttribute : Attribute
    {}

    public static class ElementTypeExtensions
    {
        public static bool IsBasicElementType(this ElementType elType)
        {
            try
            {
                // An undefined numeric value has no field of its name, so the array is empty,
                // indexing throws, and the catch logs it and returns false.
                MemberInfo[] enumInfo = typeof(ElementType).GetMember(elType.ToString());
                object[] attrs = enumInfo[0].GetCustomAttributes(typeof(BasicElementTypeAttribute), false);
                return attrs.Length != 0;
            }
            catch (Exception ex)
            {
                new Log(typeof(ElementTypeExtensions)).Error(ex);
                return false;
            }
        }
    }
}
