/*
 * Hides the decorated property or field in every case. The constructor flag only controls whether
 * IsHiddenInMapping also reports it hidden; that flag is false by default.
 */
using System;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public sealed class PropertyHiddenAttribute : AbstractPropertyHiddenAttribute
    {
        bool hiddenInMapping;

        public PropertyHiddenAttribute()
        {
        }

        public PropertyHiddenAttribute(bool hiddenInMapping)
        {
            this.hiddenInMapping = hiddenInMapping;
        }

        public override bool IsHidden(object target, MemberInfo info)
        {
            return true;
        }

        public override bool IsHiddenInMapping()
        {
            return hiddenInMapping;
        }
    }
}
