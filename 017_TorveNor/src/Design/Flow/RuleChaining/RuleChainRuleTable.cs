/*
 * Defines the behavior for rule tables owned by rule chain steps and locks both the behavior and
 * the rule type. After the base handling runs, assigning the behavior builds the default rule
 * table configuration, and loading a rule refreshes its headers.
 */
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Xml.Serialization;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.RuleChaining
{
    public class RuleChainRuleTable : RuleChainRule, IRuleTableBehavior
    {
        public override string Name
        {
            get
            {
                return "Rule Chain Rule Table";
            }
        }

        public override bool CanChangeBehavior
        {
            get
            {
                return false;
            }
        }

        public override bool CanChangeRuleType
        {
            get
            {
                return false;
            }
        }

        public override void OnBehaviorAssigned(Rule rule)
        {
            base.OnBehaviorAssigned(rule);
            // Runs after the base call, so the default configuration is built on the rule as the
            // base handling left it.
            IRuleTableBehavior.CreateDefaultConfiguration(rule);
        }


        public override void OnLoaded(Rule rule)
        {
            base.OnLoaded(rule);
            // Headers are refreshed on every load, after the base load handling.
            IRuleTableBehavior.UpdateHeaders(rule);
        }
    }
}
