/*
 * Tells whether an ElementType value carries BasicElementTypeAttribute by using reflection to find
 * the member named by the value's ToString and checking that member's attributes. Any failure,
 * such as a value with no member of that name, is logged and returns false.
 */
using TorveNor.Utilities.Logging.StudioLogging;
using System;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [AttributeUsage(AttributeTargets.Field)]
    public class BasicElementTypeAttribute : Attribute
    {
    }

    public static class ElementTypeExtensions
    {
        public static bool IsBasicElementType(this ElementType elType)
        {
            try
            {
                return elType.GetType().GetMember(elType.ToString())[0].GetCustomAttributes(typeof(BasicElementTypeAttribute), false).Length > 0;
            }
            catch (Exception ex)
            {
                new Log(typeof(ElementTypeExtensions)).Error(ex);
                return false;
            }
        }
    }
}
