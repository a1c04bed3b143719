using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service.Edit;
using Decisions.FlowSets;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Design.Flow.RuleTable;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// Contains properties which help identify and access a <see cref="MatrixRule"/>.
    /// </summary>
    [DataContract]
    public class MatrixRuleInformation
    {
        /// <summary>
        /// The Id of the Flow in the left header of the matrix.
        /// </summary>
        [DataMember]
        public string LeftFlowId { get; set; }
        /// <summary>
        /// The Id of the Flow in the top header of the matrix.
        /// </summary>
        [DataMember]
        public string TopFlowId { get; set; }
        /// <summary>
        /// The <see cref="MatrixRuleType"/> of the rule element that is being edited.
        /// </summary>
        [DataMember]
        public MatrixRuleType RuleType { get; set; }
        /// <summary>
        /// An updated ruleReturnType. Only necessary if the return type may change during edit.
        /// </summary>
        [DataMember]
        public string RuleReturnType { get; set; }
    }
}
