/*
 * How validation is shown; IconAndText is the default value (0).
 */
using System.Xml.Serialization;

namespace TorveNor.Design
{
    public enum ValidationDisplayType
    {
        IconAndText,
        Icon,
        Text
    }
}
