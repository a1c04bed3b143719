using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The order of the list when sorting using <seealso cref="ListSort"/>
    /// </summary>
    [DataContract]
    public enum Order
    {
        /// <summary>
        /// Smallest value first.
        /// </summary>
        [EnumMember]
        Ascending,
        [EnumMember]
        Descending
    }
}
