/*
 * Comparison result whose values follow the sign: -1 below, 0 equal, 1 above.
 */
using System.Xml.Serialization;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Properties
{
    public enum ComparisonType
    {
        Equals = 0,
        Above = 1,
        Below = -1
    }
}
