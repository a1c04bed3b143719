/*
 * Flow behavior for flows linked to a rule, whose ids have the form "<ruleId>.<guid>". CreateFlow
 * stores a new flow under such an id, rereads its registration, marks the flow with this behavior
 * and saves it back. ProcessInputDeclaration later reads the rule id back out of the flow id and
 * merges the rule's inputs into the flow's declared inputs. The flow's inputs can't be set by the
 * user and aren't shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.Design.Flow.RuleAction
{
    public class LinkedRuleActionFlowBehavior : DefaultFlowBehavior
    {
        /// <inheritdoc />
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }
        /// <inheritdoc />
        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc />
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            // A null inputData is treated as empty, and the values are copied into a new list so
            // the caller's array is not changed.
            List<DataDescription> inputs = new List<DataDescription>(inputData ?? new DataDescription[0]);
            // A flow id with no dot is not linked to a rule, so the declared inputs come back
            // unchanged.
            if(flow.Id != null && flow.Id.Contains("."))
            {
                var array = flow.Id.Split('.');
                // Only the text before the first dot is used; "abc.1f2e…" gives "abc". An id that
                // starts with a dot gives an empty rule id and throws.
                var ruleId = array[0];
                if (string.IsNullOrEmpty(ruleId))
                {
                    throw new LoggedException("RuleId is not provided");
                }
                var rule = new ORM<ElementRegistration>().Fetch(ruleId);
                if (rule == null)
                {
                    // If the rule can't be found, the declared inputs are kept as they are.
                    return inputs.ToArray();
                }

                var allNames = inputs.Select(i => i.Name).ToArray();
                // A rule input is appended only when no declared input has the same name, so on a
                // name clash the flow's own declaration is kept.
                inputs.AddRange(rule.InputData.Where(dd => !allNames.Contains(dd.Name)));
            }
            return inputs.ToArray();
        }

        internal static String CreateFlow(IRule rule, String name, String folderId)
        {
            if (String.IsNullOrEmpty(name)) throw new ArgumentException("name cannot be null nor empty", "name");
            if (rule == null) throw new ArgumentNullException("rule");
            AbstractUserContext user = UserContextHolder.GetCurrent();
            // The rule id prefix is what ProcessInputDeclaration parses later, and the new Guid
            // makes each created id distinct.
            String flowId = rule.Id + "." + Guid.NewGuid();
            ConfigurationStorageService.Instance.CreateFlowWithId(user, flowId, folderId, name);
            // The registration is read back after creation so the behavior type can be set on the
            // stored flow and saved. If no registration is found, the flow counts as not created.
            ElementRegistration reg = ConfigurationStorageService.GetInternal(user, flowId, false);
            if (reg == null) throw new LoggedException("flow '"+flowId +"' was not created");
            Flow f = reg.CreateObject<Flow>();
            f.SetFlowBehaviorType(typeof (LinkedRuleActionFlowBehavior));
            var data = ObjectGraphSerializer.Serialize(f);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(user, reg, data);
            return flowId;
        }
    }
}
