using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Used by settings that have three statuses: default (i.e. they default to something else - usually the global settings), true, or false.
    /// </summary>
    [DataContract]
    public enum FlowBooleanSetting
    {
        /// <summary>
        /// The setting defaults to some usually lower scope definition (i.e. global).
        /// </summary>
        [EnumMember]
        Default,

        /// <summary>
        /// The setting should be true - at the flow definition level.
        /// </summary>
        [EnumMember]
        [Description("Yes")]
        True,

        /// <summary>
        /// The setting should be false - at the flow definition level.
        /// </summary>
        [EnumMember]
        [Description("No")]
        False
    }
}
