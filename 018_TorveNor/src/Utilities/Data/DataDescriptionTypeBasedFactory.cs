/*
 * Serves as the base for factories tied to one .NET Type, which is held in a non-null read-only
 * field. It gives subclasses shared default instance creation through Activator, default values,
 * and member type lookup through DataUtilities accessors.
 */
using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Base abstract class to desciption descriptions they are related to .NET types.
    /// </summary>
    internal abstract class DataDescriptionTypeBasedFactory : DataDescriptionFactory
    {
        protected readonly Type type;

        protected DataDescriptionTypeBasedFactory(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            this.type = type;
        }

        internal Type DataType
        {
            get { return type; }
        }

        internal override object CreateInstance(params object[] args)
        {
            // The args are ignored. The type needs a parameterless constructor, or Activator
            // throws MissingMethodException.
            return Activator.CreateInstance(type);
        }

        internal override object GetDefaultValue()
        {
            // Non-nullable value types get a default instance, such as 0 for int, while reference
            // types and nullables get null.
            if (type.IsValueType && !type.IsNullable())
                return CreateInstance();
            return null;
        }

        internal virtual Type GetMemberType(string member, bool throwError = true)
        {
            var accessor = DataUtilities.GetDataMemberAccessor(type, member);
            // With throwError false, a missing member yields null instead of an exception.
            if (accessor == null)
            {
                if (throwError)
                    throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                return null;
            }
            return accessor.DataType;
        }
    }
}
