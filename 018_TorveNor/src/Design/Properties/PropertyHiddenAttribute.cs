/*
 * Attribute that hides a property or field from every view, whatever the target. Separate flags
 * choose whether it is also hidden in mapping and in merge; both default to false. For example,
 * (true) hides it in mapping but not in merge.
 */
using System;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// This attribute indicates that this property will be hidden from all views.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public sealed class PropertyHiddenAttribute : AbstractPropertyHiddenAttribute
    {
        bool hiddenInMerge = false;
        bool hiddenInMapping = false;
        public PropertyHiddenAttribute()
        {
        }
        public PropertyHiddenAttribute(bool hiddenInMapping){
            this.hiddenInMapping = hiddenInMapping;
        }
        public PropertyHiddenAttribute(bool hiddenInMapping, bool hiddenInMerge) : this(hiddenInMapping)
        {
            this.hiddenInMerge = hiddenInMerge;
        }

        /// <summary>
        /// Ignores both the target and the member; the answer is always true.
        /// </summary>
        public override bool IsHidden(object target, MemberInfo info)
        {
            return true;
        }

        public override bool IsHiddenInMapping()
        {
            return hiddenInMapping;
        }

        public override bool IsHiddenInMerge()
        {
            return hiddenInMerge;
        }
    }
}
