/*
 * Sets where a form opens: centered or at the last form's position. Members carry display
 * descriptions and are serialized by name.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Execution
{
    [DataContract]
    public enum FormPositionType
    {
        [EnumMember]
        [Description("Center")]
        Center,
        [EnumMember]
        [Description("Last Form's Position")]
        LastPosition
    }
}
