using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Debug node for one run of a rule, named after the rule's registration. Its children are
    /// the steps evaluated and the exceptions raised; it ends with the path the rule took.
    /// </summary>
    public class RuleDebugData : AbstractDebugData, IDebugTrackingDataProvider
    {
        private ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        public RuleDebugData(AbstractDebugData parent, string trackingId, string ruleId, string id = null)
            : base(string.Empty, ruleId, parent, null, id)
        {
            this.TrackingId = trackingId;
            this.RuleId = ruleId;

            // If the registration lookup fails, a placeholder name is used so the debug node is
            // still created.
            try
            {
                var registration = this.orm.Fetch(ruleId, false, false);
                this.Name = registration.EntityName;
            }
            catch
            {
                this.Name = "[error loading rule]";
            }
        }

        public string TrackingId { get; private set; }
        public string RuleId { get; private set; }

        /// <summary>
        /// The path the rule took, once it completed.
        /// </summary>
        public new RuleOutputPath? OutputPath { get; set; }

        public string GetTrackingId()
        {
            return TrackingId;
        }

        public override DebugTreeNodeType NodeType
        {
            get { return DebugTreeNodeType.Rule; }
        }

        public override string GetInfo()
        {
            return OutputPath.HasValue ? "RULE: " + OutputPath.Value : "RULE";
        }

        public override string GetEntityShortName()
        {
            return "Rule Debug Data";
        }

        public override string GetEntityDescription()
        {
            return string.Empty;
        }

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return base.GetEntityActions(userContext, types) ?? new BaseActionType[0];
        }
    }
}
