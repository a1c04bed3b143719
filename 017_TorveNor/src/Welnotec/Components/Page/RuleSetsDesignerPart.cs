/*
 * Declares a SilverPart subclass whose only member is a static, writable NAME string.
 */
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page
{
    public class RuleSetsDesignerPart : SilverPart
    {
        public static string NAME = "Rule Sets Designer";
    }
}
