/*
 * Base for factories tied to one Type, which is fixed at construction and rejected when null.
 * Instances are created with Activator, and member types are looked up through DataUtilities.
 */
using System;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// DataDescriptionFactory that acts on a specific data type
	/// </summary>
    public abstract class DataDescriptionTypeBasedFactory : DataDescriptionFactory
    {
	    protected readonly Type type;
	    protected DataDescriptionTypeBasedFactory (Type type)
	    {
		    if (type == null) throw new ArgumentNullException("type");
            this.type = type;
	    }
		
		internal Type DataType => type;
	    internal override object CreateInstance(params object[] args)
	    {
		    // The args are ignored. A reference type therefore needs a public parameterless
		    // constructor, or Activator throws.
		    return Activator.CreateInstance(type);
	    }

	    internal override object GetDefaultValue()
	    {
		    // Non-nullable value types yield a fresh default instance, for example 0 for int.
		    // Reference types and types that IsNullable accepts yield null.
		    if (type.IsValueType && !type.IsNullable())
			    return CreateInstance();
		    else
			    return null;
	    }

	    internal virtual Type GetMemberType(string member, bool throwError = true)
	    {
			DataMemberAccessor info = DataUtilities.GetDataMemberAccessor(type, member);
			if (info == null)
			{
				// With throwError false, an unknown member returns null instead of throwing
				// InvalidOperationException.
				if (throwError)
					throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
				else
					return null;		// no member, no type, we don't know squat
			}

			return info.DataType;
		}
	}
}
