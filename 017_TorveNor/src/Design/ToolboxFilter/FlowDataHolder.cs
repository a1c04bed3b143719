/*
 * Defines small serializable holders that carry only string identifiers and look up the matching
 * live configuration object when asked. Each holder first tries the editing session by its session
 * id and then falls back to loading by the stored element id. Flow and flow-step holders resolve
 * through the flow edit service, rules through the rule edit service and engine, and reports
 * through the report helper with the current user context. The holders differ in how a missing
 * session id is handled, as noted on each property.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.ToolboxFilter
{
    [DataContract]
    [Writable]
    public class FlowDataHolder
    {
        [WritableValue]
        private string flowId;

        [WritableValue]
        private string _flowSessionId;

        public FlowDataHolder(string flowId, string flowSessionId)
        {
            this.flowId = flowId;
            this._flowSessionId = flowSessionId;
        }

        /// <summary>
        /// Leaves both ids null. With no session id set, FlowConfigurationData returns null until
        /// FlowSessionId is assigned.
        /// </summary>
        public FlowDataHolder()
        {
        }

        [DataMember]
        public string FlowId
        {
            get { return flowId; }
            set { flowId = value; }
        }

        [DataMember]
        public string FlowSessionId
        {
            get { return _flowSessionId; }
            set { _flowSessionId = value; }
        }

        /// <summary>
        /// Loading by flowId happens only inside the session branch. When _flowSessionId is null,
        /// the result is null even if flowId is set, which differs from the rule and report
        /// holders.
        /// </summary>
        public Flow.Flow FlowConfigurationData
        {
            get
            {
                Flow.Flow result = null;
                if (_flowSessionId != null)
                {
                    result = BaseEditService<Flow.Flow, FlowStep>.GetFlowFromSession(_flowSessionId, false);
                    if (result == null)
                    {
                        result = FlowEngine.LoadFlowByID(flowId);
                    }
                }

                return result;
            }
        }
    }

    [Writable]
    [DataContract]
    public class FlowStepDataHolder : FlowDataHolder
    {
        [WritableValue] private string flowStepId;

        public FlowStepDataHolder()
        {
        }

        public FlowStepDataHolder(string flowId, string flowSessionId, string flowStepId) : base(flowId, flowSessionId)
        {
            this.flowStepId = flowStepId;
        }

        /// <summary>
        /// Like the base ids, this property has a DataMember attribute.
        /// </summary>
        [DataMember]
        public string FlowStepId
        {
            get { return flowStepId; }
            set { flowStepId = value; }
        }

        /// <summary>
        /// Returns null when the flow cannot be resolved. Otherwise it searches the resolved flow
        /// for the step whose id is flowStepId.
        /// </summary>
        public FlowStep FlowStepConfigurationData
        {
            get
            {
                return FlowConfigurationData?.GetStepById(flowStepId);
            }
        }
    }

    [Writable]
    [DataContract]
    public class RuleDataHolder
    {
        [WritableValue]
        private string _ruleId;

        [WritableValue]
        private string _ruleSessionId;

        public RuleDataHolder(string ruleId, string ruleSessionId)
        {
            this._ruleId = ruleId;
            this._ruleSessionId = ruleSessionId;
        }

        public RuleDataHolder()
        {
        }

        [DataMember]
        public string RuleId
        {
            get { return _ruleId; }
            set { _ruleId = value; }
        }

        [DataMember]
        public string RuleSessionId
        {
            get { return _ruleSessionId; }
            set { _ruleSessionId = value; }
        }

        /// <summary>
        /// Unlike the flow holder, this falls back to loading by _ruleId both when the session id
        /// is null and when the session lookup returns null.
        /// </summary>
        public Rule RuleConfigurationData
        {
            get
            {
                if (_ruleSessionId != null)
                {
                    var rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(_ruleSessionId, false);
                    if (rule != null) return rule;
                }

                return RuleEngine.LoadRuleByID(_ruleId);
            }
        }
    }

    [Writable]
    [DataContract]
    public class ReportDataHolder
    {
        [WritableValue]
        private string _reportId;

        [WritableValue]
        private string _reportSessionid;

        public ReportDataHolder(string reportid, string reportSessionId)
        {
            this._reportId = reportid;
            this._reportSessionid = reportSessionId;
        }

        public ReportDataHolder()
        {
        }

        [DataMember]
        public string ReportId
        {
            get { return _reportId; }
            set { _reportId = value; }
        }

        [DataMember]
        public string ReportSessionId
        {
            get { return _reportSessionid; }
            set { _reportSessionid = value; }
        }

        /// <summary>
        /// Tries the report in the session first. If the session id is null or the lookup finds
        /// nothing, it loads by _reportId on behalf of the user in the current context.
        /// </summary>
        public Report.ReportDefinition ReportConfigurationData
        {
            get
            {
                if (_reportSessionid != null)
                {
                    var report =Report.Service.Utils.ReportHelper.GetReport(_reportSessionid);
                    if (report != null) return report;
                }

                return Report.Service.Utils.ReportHelper.LoadReport(UserContextHolder.GetCurrent(), _reportId);
            }
        }
    }
}
