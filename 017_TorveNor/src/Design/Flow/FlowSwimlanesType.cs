using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This is the rotation type of swimlane grid lines.
    /// </summary>
    [DataContract]
    public enum FlowSwimlanesType
    {
        /// <summary>
        /// The type is not defined - swimlanes are hidden or the only type of swimlane is the auto grid (which can only be horizontal).
        /// </summary>
        [EnumMember]
        None,
        /// <summary>
        /// The swimlanes run across the page - which is arguably the default swimlane type.
        /// </summary>
        [EnumMember]
        Horizontal,
        /// <summary>
        /// The swimlanes run up and down the page.
        /// </summary>
        [EnumMember]
        Vertical
    }
}
