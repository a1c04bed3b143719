/*
 * Defines a rule behavior that decides whether a data member is hidden, with every user-facing
 * option for the rule switched off. The rule's id names the data member it governs: the
 * ".visibility_rule" text is removed to get the member id. That member is then fetched through a
 * shared ORM instance. When the member and its owning type are found, the rule's inputs gain a
 * "Data" value of that owning type, so the rule can inspect the record being displayed.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace TorveNor.Design.DataStructure
{
    public class DataMemberVisibilityRule : DefaultRuleBehavior
    {
        /// <summary>
        /// Static, so every instance of this behavior shares one ORM accessor for loading data
        /// member definitions.
        /// </summary>
        private static ORM<DefinedDataTypeDataMember> orm = new ORM<DefinedDataTypeDataMember>();
        public override String Name => "Data Member Visibility";

        public override string GetUserMessage(Rule r)
        {
            return "Return 'True' if you want hide this data member";            
        }
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }
        public override bool ShowOrder
        {
            get
            {
                return false;
            }
        }
        public override bool AllowUserToEditRuleInputData
        {
            get
            {
                return false;
            }
        }
        public override bool CanChangeBehavior
        {
            get
            {
                return false;
            }
        }
        public override bool CanLoadSampleSet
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
        public override bool AllowDirectServiceCall
        {
            get
            {
                return false;
            }
        }
        public override bool CanAllowActions
        {
            get
            {
                return false;
            }
        }
        public override void OnBehaviorAssigned(Rule r)
        {
            // Actions are switched off before the base handler runs, so the base logic sees the
            // rule already in its restricted state.
            r.AllowActions = false;
            base.OnBehaviorAssigned(r);
        }

        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            // For example, a rule id of "abc.visibility_rule" becomes the member id "abc". Every
            // occurrence of the text is removed, not only a trailing one.
            String ruleId = r.Id.Replace(".visibility_rule", "");
            DefinedDataTypeDataMember field = orm.Fetch(ruleId, false, false);
            // If the member cannot be fetched or has no parent type, the base inputs are returned
            // unchanged, without the extra "Data" input.
            if(field != null && field.Parent != null)
            {
                // The extra input is appended after the base inputs, so the inputs the base
                // declares keep their positions. Its type is the parent's full data type name, so
                // the rule receives the whole containing record rather than the single member.
                return ((base.ProcessInputDeclaration(r, inputData)).Concat(new DataDescription[1]
                {
                    new DataDescription(new DecisionsDefinedType{ DefinitionId = field.Parent.DataTypeFullName }, "Data")
                })).ToArray();
            }
            return base.ProcessInputDeclaration(r, inputData);
        }
    }
}
