/*
 * Declares the contracts for lookup lists: a value has a Name and a Value, and a provider returns
 * a collection of those values and a string-to-object item map for a given type. Providers are
 * registered through a single shared registration object. Two empty marker attributes are also
 * declared.
 */
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.ToolboxFilter
{
    public interface ILookupListValue
    {
        string Name { get; }
        string Value { get; }
    }

    public interface ILookupListProvider : IPublicRegistration
    {
        System.Collections.Generic.ICollection<ILookupListValue> GetLookupListValues();

        Dictionary<string, object> GetLookupItems(Type t);
    }

    public class LookupListRegistration : RegistrationBase<ILookupListProvider>
    {
        /// <summary>
        /// Created once by the static field initializer, and Instance returns this same object
        /// every time it is read.
        /// </summary>
        private static LookupListRegistration instance = new LookupListRegistration();
        public static LookupListRegistration Instance => instance;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class LookupListAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class LookupListKeyFieldAttribute : Attribute
    {
        public LookupListKeyFieldAttribute() { }
    }
}
