using System;
using System.Reflection;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// An attribute used to conditionally hide a property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public abstract class AbstractPropertyHiddenAttribute : Attribute
    {

		/// <summary>
		/// Determines whether this instance is hidden.
		/// </summary>
		public abstract bool IsHidden(object target, MemberInfo info);

		/// <summary>
		/// Gets serialized flag indicating whether property is hidden in mapping dialogs
		/// </summary>
		/// <returns>If true, property will be hidden in mapping dialogs</returns>
		public abstract bool IsHiddenInMapping();

	    /// <summary>
	    /// By default, properties are not hidden in merge. Subclasses override this to hide them.
	    /// </summary>
	    public virtual bool IsHiddenInMerge()
	    {
		    return false;
	    }
    }
}
