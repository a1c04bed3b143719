using System;
using System.Reflection;
using TorveNor.AOP;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// AllowMultiple lets several hide conditions be stacked on the same member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public abstract class AbstractPropertyHiddenAttribute : Attribute
    {
        /// <summary>
        /// Used to flag a property to be hidden in the designer.
        /// </summary>
        /// <param name="target">The object that the attribute's containing type belongs to.</param>
        /// <param name="info">The member that this attribute applies to.</param>
        public abstract bool IsHidden(object target, MemberInfo info);

        /// <summary>
        /// A separate check from IsHidden, with no target, for whether the member is hidden when
        /// mapping.
        /// </summary>
        public abstract bool IsHiddenInMapping();
    }
}
