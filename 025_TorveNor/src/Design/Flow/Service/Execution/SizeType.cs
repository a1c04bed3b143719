/*
 * Lists form sizing choices: maximized, the size set in the designer, or an explicitly specified
 * size. Members are serialized by name.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.ComponentModel;

namespace TorveNor.Design.Flow.Service.Execution
{
    [DataContract]
    public enum SizeType
    {
        [EnumMember]
        [Description("Maximized")]
        Maximized,

        /// <summary>
        /// The serialized name is DesignerSize, not the description text, so renaming this member
        /// changes the serialized form.
        /// </summary>
        [EnumMember]
        [Description("Designed Size")]
        DesignerSize,

        [EnumMember]
        [Description("Specify Size")]
        SpecifiedSize
    }
}
