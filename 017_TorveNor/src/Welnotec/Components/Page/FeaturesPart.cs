/*
 * An empty SilverPart subclass; every behavior it has comes from the base type.
 */
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page
{
    public class FeaturesPart : SilverPart
    {
    }
}
