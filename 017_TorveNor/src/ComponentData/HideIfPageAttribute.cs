/*
 * Hides the marked property when the target surface's IsPage is true; mapping never hides it.
 */
using TorveNor.Design.Properties;
using System.Reflection;

namespace TorveNor.ComponentData
{
    public class HideIfPageAttribute : AbstractPropertyHiddenAttribute
    {
        public override bool IsHidden(object target, MemberInfo info)
        {
            return (target as FormSurface).IsPage;
        }

        public override bool IsHiddenInMapping()
        {
            return false;
        }
    }
}
