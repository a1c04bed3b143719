/*
 * Lists the kinds of node in a rule tree: a single step, or a group that requires all or any of
 * its children.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.StepRegistration;
using System.Xml.Schema;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Utilities.Implementations;
using NorbeTix.UI.Utilities.Interfaces;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public enum RuleStepType
    {
        /// <summary>
        /// Members are serialized by name under DataContract, so renaming one changes the
        /// serialized form.
        /// </summary>
        [EnumMember]
        Step,

        [EnumMember]
        AllGroup,

        [EnumMember]
        AnyGroup
    }
}
