/*
 * Hides the marked property when the target surface's IsForm is true; mapping never hides it.
 */
using TorveNor.Design.Properties;
using System.Reflection;

namespace TorveNor.ComponentData
{
    public class HideIfFormAttribute : AbstractPropertyHiddenAttribute
    {
        public override bool IsHidden(object target, MemberInfo info)
        {
            return (target as FormSurface).IsForm;
        }

        public override bool IsHiddenInMapping()
        {
            return false;
        }
    }
}
