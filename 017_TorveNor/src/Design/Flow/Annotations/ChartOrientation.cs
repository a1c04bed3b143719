/*
 * Serializable horizontal or vertical orientation; each member carries EnumMember so data
 * contracts can carry it.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// Charts Bar Style
    /// </summary>
    [DataContract]
    public enum ChartOrientation
    {
        [EnumMember]
        Horizontal,
        [EnumMember]
        Vertical
    }
}
