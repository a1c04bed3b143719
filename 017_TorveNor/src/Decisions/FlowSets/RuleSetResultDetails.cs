/*
 * Stores the detail of one rule's outcome within a rule-set run. It is linked to its run by
 * RuleSetRunId, which is used to fetch the RuleSetResultData of that id. The detail returns no
 * typed value. Its single action opens the rule or flow editor with the run as sample data. After
 * each save it asks clients to refresh reports in the run's folder.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Decisions.FlowSets
{
    [ORMEntity()]
    public class RuleSetResultDetails : AbstractFlowSetReturn, IPlatformEntity
    {
        [ORMPrimaryKeyField()]
        string detail_id;

        /// <summary>
        /// Indexed so that the details of one run can be queried by run id.
        /// </summary>
        [WritableValue]
        [ORMFieldIndex()]
        [ORMField(typeof(KeyFieldConverter))]
        string ruleSetRunId;
        [DataMember]
        public string RuleSetRunId
        {
            get => ruleSetRunId;
            set => ruleSetRunId = value;
        }

        [DataMember]
        public string DetailId
        {
            get => detail_id;
            set => detail_id = value;
        }

        /// <summary>
        /// A detail has no result type and no value; the getter always returns null and the setter
        /// ignores its input.
        /// </summary>
        public override System.Type GetReturnType()
        {
            return null;
        }

        public override object Value
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public override void BeforeSave()
        {
            this.BaseBeforeSave();
        }

        public string GetEntityShortName()
        {
            return Name;
        }

        public string GetEntityDescription()
        {
            return $"Result: {RuleResult}";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // Action, matrix, truth-table and intercept rules open in the rule editor. Any other
            // rule type opens in the flow editor. In both cases the run id is passed as the sample
            // id.
            if (this.RuleType == RulesSetRuleType.ActionRule || this.RuleType == RulesSetRuleType.MatrixRule || this.RuleType == RulesSetRuleType.TruthTable || this.RuleType == RulesSetRuleType.InterceptRule)
                actions.Add(new EditRuleAction(this.Id)
                {
                    SampleId = this.RuleSetRunId
                });
            else
                actions.Add(new EditFlowAction(this.Id)
                {
                    SampleId = this.RuleSetRunId
                });

            return actions.ToArray();
        }

        /// <summary>
        /// Loads the parent run record without caching. Only when it exists and has a folder does
        /// it send a folder-scoped report refresh, so details saved before their run record produce
        /// no event.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            var dataORM = new ORM<RuleSetResultData>();
            var rulesetData = dataORM.Fetch(RuleSetRunId, false, false);

            if (rulesetData != null && !string.IsNullOrWhiteSpace(rulesetData.EntityFolderID))
            {
                ClientEventsService.SendEvent(RefreshReportMessage.ReportRefreshEventId, new RefreshReportByFolderMessage() { FolderId = rulesetData.EntityFolderID });
            }
        }
    }
}
