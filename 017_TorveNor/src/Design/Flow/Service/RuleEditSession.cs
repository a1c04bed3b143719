/*
 * Describes a rule designer session for the client: prompt and sample data, header, designer
 * surface, and options that depend on the rule's behavior. The constructor derives all of these
 * from the rule. When the rule has no behavior, the property defaults below remain in place.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public class RuleEditSession
    {

        [DataMember]
        public string UserMessage { get; set; } = String.Empty;

        [DataMember]
        public bool ShowTestActions { get; set; } = true;

        [DataMember]
        public string[] VisibleFeatures { get; set; } = Enum.GetValues(typeof(RuleDesignerFeature))
            .Cast<RuleDesignerFeature>()
            .Select(f => f.ToString())
            .ToArray();

        public RuleEditSession()
        {
        }

        public RuleEditSession(string sessionId, Rule rule)
        {
            this.PromptDisplayData = new DesignerPromptDisplayData(rule);
            this.SampleDisplayData = SampleDisplayData.CreateForRule(sessionId);
            this.RuleSessionId = sessionId;
            this.RuleDesignerSurface = GetRuleDesignerSurface(rule.GetRuleBehavior(), rule.IsTruthTable);

            // A filter counts as applied whenever DisplayFilter is set, whatever its content.
            this.IsFilterApplied = rule.DisplayFilter != null;
            var ruleBehavior = rule.GetRuleBehavior();
            this.HeaderDisplayData = new DesignerHeaderDisplayData
            {
                Title = rule.Name,
                Path = rule.GetEntityPath(),
            };

            // Without a behavior, ExternalDataSourceId stays null and UserMessage, ShowTestActions
            // and VisibleFeatures keep their initializer defaults.
            if (ruleBehavior != null)
            {
                this.ExternalDataSourceId = rule.ExternalDataSourceId;
                this.UserMessage = ruleBehavior.GetUserMessage(rule);
                this.ShowTestActions = ruleBehavior.ShowTestingOptions;
                // If the behavior lists no features (null), the result is an empty array rather
                // than the all-features default.
                this.VisibleFeatures = ruleBehavior.VisibleDesignerFeatures?.Select(f => f.ToString().ToLower())?.ToArray() ?? new string[0];
            }
        }

        [DataMember]
        public string RuleSessionId { get; set; }

        [DataMember]
        public string ExternalDataSourceId { get; set; }

        [DataMember]
        public DesignerHeaderDisplayData HeaderDisplayData { get; set; }

        [DataMember]
        public DesignerPromptDisplayData PromptDisplayData { get; set; }

        [DataMember]
        public SampleDisplayData SampleDisplayData { get; set; }

        [DataMember]
        public bool IsFilterApplied { get; set; }

        [DataMember]
        public RuleDesignerSurface RuleDesignerSurface { get; set; }

        /// <summary>
        /// Checks run in precedence order: external data first, then rule table, then truth table.
        /// isTable is consulted only when the behavior matches none of these, including when it is
        /// null. For example, a null behavior with isTable true gives TruthTable, and with isTable
        /// false gives Classic.
        /// </summary>
        public static RuleDesignerSurface GetRuleDesignerSurface(IRuleBehavior ruleBehavior, bool isTable)
        {
            RuleDesignerSurface ruleDesignerSurface;
            if (ruleBehavior is IExternalDataRuleBehavior)
            {
                return RuleDesignerSurface.ExternalTruthTable;
            }
            else if (ruleBehavior is IRuleTableBehavior)
            {
                ruleDesignerSurface = RuleDesignerSurface.RuleTable;
            }
            else if (ruleBehavior is ITruthTableBehavior)
            {
                ruleDesignerSurface = RuleDesignerSurface.TruthTable;
            }
            else
            {
                ruleDesignerSurface = isTable ? RuleDesignerSurface.TruthTable : RuleDesignerSurface.Classic;
            }

            return ruleDesignerSurface;
        }
    }
}
