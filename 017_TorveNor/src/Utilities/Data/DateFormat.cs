using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Date format types
    /// </summary>
    [DataContract]
    public enum DateFormat
    {
        /// <summary>
        /// 02/28/2021
        /// </summary>
        [EnumMember, Description("MM/dd/yyyy")]
        MM_DD_YYYY,
        /// <summary>
        /// 28/02/2021
        /// </summary>
        [EnumMember, Description("dd/MM/yyyy")]
        DD_MM_YYYY,
        /// <summary>
        /// 2021/02/28
        /// </summary>
        [EnumMember, Description("yyyy/MM/dd")]
        YYYY_MM_DD
    }
}
