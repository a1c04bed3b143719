using System;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Abstract attribute class for hiding a property
    /// Use IsHidden of incoming target object or reflection MemberInfo object to 
    /// diferentiate hiding logic.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public abstract class AbstractPropertyHiddenAttribute : Attribute
    {
        /// <summary>
        /// A property may carry several of these attributes; each decides on its own whether to
        /// hide it, using the target object or the member.
        /// </summary>
        public abstract bool IsHidden(object target, MemberInfo info);

        public abstract bool IsHiddenInMapping();
    }

}
