/*
 * A serializable reference, by Id and SampleHostType, to the element whose input declarations
 * describe sample data. GetDataDescriptions branches on Type. Rules and flows are looked up first
 * in an edit session and otherwise loaded by id, and their behavior then processes the input
 * declaration. Matrix rules are loaded through MatrixRuleEditService and give their input data
 * directly.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    [DataContract]
    public class SampleHost
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public SampleHostType Type { get; set; }

        internal DataDescription[] GetDataDescriptions()
        {
            DataDescription[] dataDescriptions = null;

            // A Type value with no case leaves dataDescriptions null, which the return below turns
            // into an empty array.
            switch (Type)
            {
                case SampleHostType.Rule:
                    var rule = GetByRuleOrSessionId(Id);
                    dataDescriptions = rule.GetRuleBehavior().ProcessInputDeclaration(rule, rule.InputData);
                    break;
                case SampleHostType.Flow:
                    var flow = GetByFlowOrSessionId(Id);
                    dataDescriptions = flow.GetFlowBehavior().ProcessInputDeclaration(flow, flow.InputData);
                    break;
                case SampleHostType.MatrixRule:
                    var matrixRule = MatrixRuleEditService.GetByMatrixRuleOrSessionId(Id);
                    dataDescriptions = matrixRule.GetInputData();
                    break;
            }
            // Callers never get null, only a possibly empty array.
            return dataDescriptions ?? new DataDescription[0];
        }

        private static Rule GetByRuleOrSessionId(string ruleOrSessionId)
        {
            // The session copy is tried first, so an element being edited is described as edited
            // rather than as stored.
            Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleOrSessionId);
            if (rule == null)
            {
                // Only when no session holds the id is the rule loaded by id, with the cache
                // allowed.
                rule = RuleEngine.LoadRuleByID(ruleOrSessionId, useCached: true);
                if (rule == null)
                {
                    // A missing rule is an exception, not a null result, so GetDataDescriptions
                    // fails instead of returning an empty array.
                    throw new Exception("Rule is not found by rule or sessionId: " + ruleOrSessionId);
                }
            }
            return rule;
        }

        private static Flow GetByFlowOrSessionId(string flowOrSessionId)
        {
            // Same session-first lookup as for rules, falling back to FlowEngine.LoadFlowByID and
            // throwing if both miss.
            Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowOrSessionId);
            if (flow == null)
            {
                flow = FlowEngine.LoadFlowByID(flowOrSessionId, false, true);
                if (flow == null)
                {
                    throw new Exception("Flow is not found by flow or sessionId: " + flowOrSessionId);
                }
            }
            return flow;
        }
    }
}
