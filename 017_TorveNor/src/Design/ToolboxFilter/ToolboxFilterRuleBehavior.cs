/*
 * Defines the rule behavior for toolbox filter rules and the check that decides whether a toolbox
 * element is shown. IsAllowed first asks the target flow's or form surface's own behavior. It then
 * runs every saved rule registration of this behavior type with the element's type, category, name
 * and isCategory flag. Any enabled rule returning true hides the element. The behavior stops users
 * from changing a rule's type, behavior, input data or actions.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Design.Form;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.ToolboxFilter
{
    public class ToolboxFilterRuleBehavior : DefaultRuleBehavior
    {
        public override string Name => "Toolbox Filter Rule";
        public override string GetUserMessage(Rule r)
        {
            return "Return true to 'Filter Out' this element from the toolbox";
        }
        public override bool IsUserSettable => false;
        public override bool AllowUserToEditRuleInputData => false;
        public override bool CanChangeBehavior => false;
        public override bool CanChangeRuleType => false;
        public override bool CanAllowActions => false;
        public override bool CanLoadSampleSet => false;
        public override void OnBehaviorAssigned(Rule r)
        {
            r.AllowActions = false;

            base.OnBehaviorAssigned(r);
        }
        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            // The four fixed inputs come first, followed by the first declared input when there is
            // one. FirstOrDefault gives null for an empty array, and the Where drops it.
            return new DataDescription[] { new DataDescription(typeof(ToolboxFilterType), "type"), new DataDescription(typeof(string), "category") { IsList = true }, new DataDescription(typeof(string), "name"), new DataDescription(typeof(bool), "isCategory"), inputData.FirstOrDefault() }.Where(it => it != null).ToArray();
        }
        internal static ElementRegistration[] GetElementFilters()
        {
            // Registrations are cached under the key AllToolboxRules. The in-memory predicate and
            // the database condition both match on this class's full type name.
            return EntityCache<ElementRegistration>.GetCache("AllToolboxRules", er => er.BehaviorType == typeof(ToolboxFilterRuleBehavior).FullName, new WhereCondition[] { new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(ToolboxFilterRuleBehavior).FullName) }).AllEntities;
        }
        public static bool IsAllowedByFormBehavior(FormSurface surface, FormToolboxInformation toolboxInfo)
        {
            // A null surface, or one with no behavior, counts as allowed.
            if (surface!=null&&surface.GetBehavior()!=null&& !surface.GetBehavior().IsAllowed(toolboxInfo))
            {
                return false;
                
            }
            return true;
        }
        public static bool IsAllowed(object target, ToolboxFilterType type, string[] category, string name, bool isCategory)
        {
            if (target != null)
            {
                if (target is Flow.Flow && ((Flow.Flow)target).GetFlowBehavior() != null && ((Flow.Flow)target).GetFlowBehavior().ToolboxFilterOut(target as Flow.Flow, category, name, isCategory))
                {
                    return false;
                }
                if (target is FormSurface && ((FormSurface)target).GetBehavior() != null && ((FormSurface)target).GetBehavior().ToolboxFilterOut(target as FormSurface, category, name, isCategory))
                {
                    return false;
                }
            }
            // Once the target's own check has passed, the element is allowed without running rules
            // when no filter rules exist, or when DoNotFilterAdmin is set and the current account
            // is an administrator.
            if (GetElementFilters().Length == 0)
            {
                return true;
            }
            if (ModuleSettingsAccessor<DesignerSettings>.GetSettings().DoNotFilterAdmin && UserContextHolder.GetCurrent().GetAccount().IsAdministrator())
            {
                return true;
            }
            foreach (var element in GetElementFilters())
            {
                var rule = RuleEngine.LoadRuleByID(element.ComponentRegistrationId, false, true,false);
                var dataPairs = new DataPair[] { new DataPair("type", type), new DataPair("category", category), new DataPair("name", name), new DataPair("isCategory", isCategory) };
                // A rule runs only when it is enabled for these inputs, and only a boxed bool true
                // counts. Null, false or any other result keeps the element, and the first true
                // stops the loop.
                if (rule.IsEnabledAllRules(new FlowStateData(dataPairs)))
                {
                    var result = RuleEngine.RunRule(element.ComponentRegistrationId, dataPairs);
                    if (result != null && result is bool && (bool)result == true)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
