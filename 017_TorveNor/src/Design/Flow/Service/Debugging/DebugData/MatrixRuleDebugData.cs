/*
 * Debug tree node for one matrix rule run, named after the rule's stored registration and carrying
 * a tracking id. The outcome is recorded as a single output entry, either "Done" with the result
 * or "Error" with a message, and each call replaces the previous entry. Once SetMatrixRule
 * supplies the rule, GetProgress reports the progress of the flow child nodes whose flow id
 * matches the rule's left or top flow.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    public class MatrixRuleDebugData : AbstractDebugData, IDebugTrackingDataProvider
    {
        
        /// <summary>
        /// The matrix rule id also serves as the node's entity id.
        /// </summary>
        public MatrixRuleDebugData(AbstractDebugData parent, string trackingId, string matrixRuleId) 
            : base(string.Empty, matrixRuleId, parent)
        {

            this.TrackingId = trackingId;
            this.MatrixRuleId = matrixRuleId;

            // Any failure while fetching the registration, including a null result, leaves a
            // placeholder name so that construction still succeeds.
            try
            {
                // The orm field is already set here, because field initializers run before the
                // base constructor call.
                var registration = this.orm.Fetch(matrixRuleId, false, false);
                this.Name = registration.EntityName;
            }
            catch
            {
                this.Name = "[error loading matrix rule]";
            }
        }

        public string GetTrackingId()
        {
            return TrackingId;
        }
        
        public string TrackingId { get; private set; }
        public string MatrixRuleId { get; private set; }

        public override string GetInfo()
        {
            return "MATRIX RULE";
        }

        public override string GetEntityShortName()
        {
            return "Matrix Rule Data";
        }

        public override string GetEntityDescription()
        {
            return string.Empty;
        }

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Copies the base actions, or none when the base returns null, without adding any.
            var actions = new System.Collections.Generic.List<BaseActionType>(
                base.GetEntityActions(userContext, types) ?? new BaseActionType[0]);
            
            return actions.ToArray();
        }

        public override DebugTreeNodeType NodeType
        {
            get { return DebugTreeNodeType.MatrixRule; }
        }

        public void SetOutputData(object result)
        {
            // Replaces any earlier outputs with one "Done" outcome that holds the result.
            this.OutputValues = new [] { 
                new Tuple<string, DataPair[]>( 
                    "Done", 
                    new [] { new DataPair("Result", result)})};
        }
        /// <summary>
        /// Records the error of a failed run as an "Error" outcome carrying the message.
        /// </summary>
        public void AddException(string message)
        {
            // As with SetOutputData, any earlier output, including a "Done" result, is
            // overwritten.
            this.OutputValues = new [] { 
                new Tuple<string, DataPair[]>( 
                    "Error", 
                    new [] { new DataPair("Message", message)})};
        }

        public void SetMatrixRule(MatrixRule rule)
        {
            this.rule = rule;
        }

        public FlowProgressData[] GetProgress(bool resetDirtyFlag)
        {
            var list = new System.Collections.Generic.List<FlowProgressData>();

            // Without a rule the result is empty. Otherwise there is one entry per matching flow
            // child, and resetDirtyFlag is passed on to each of them.
            if (this.rule != null)
                list.AddRange(
                    this.Children.
                        OfType<FlowDebugData>()
                        .Where(dd => dd.FlowId == this.rule.LeftFlowId || dd.FlowId == this.rule.TopFlowId)
                        .Select(dd => dd.GetProgress(resetDirtyFlag)));

            return list.ToArray();
        }

        /// <summary>
        /// Stays null until SetMatrixRule is called.
        /// </summary>
        private MatrixRule rule;
        private ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
    }
}
