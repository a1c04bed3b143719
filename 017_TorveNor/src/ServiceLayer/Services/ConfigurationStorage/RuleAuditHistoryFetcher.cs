/*
 * Defines a stored record of one rule's evaluation within an audit, kept as an ORM entity marked
 * not to be cached, plus a report data source over those records. Each record holds the audit and
 * rule ids and names, its folder, the boolean outcome and when it ran. It also holds the rule and
 * result data in both their stored and plain-text forms, and a parent audit id. As a platform
 * entity, it reports a fixed short name, its rule text as the description, and one action that
 * edits its rule.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class RuleAuditHistory : BaseORMEntity, IPlatformEntity
    {
        [ORMPrimaryKeyField]
        private string id;
        /// <summary>
        /// Id-like fields go through KeyFieldConverter, and the rule and result text fields go
        /// through TextFieldConverter.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        private string auditId;
        [ORMField]
        private string auditName;
        [ORMField(typeof(KeyFieldConverter))]
        private string ruleId;
        /// <summary>
        /// This is the only field with an explicit column name, entity_folder_id, and the only one
        /// marked with an index.
        /// </summary>
        [ORMField("entity_folder_id", typeof(KeyFieldConverter))]
        [ORMFieldIndex]
        private string entityFolderID;
        [ORMField]
        private string ruleName;
        [ORMField]
        private bool result;
        /// <summary>
        /// Defaults to the local clock time when the object is created, so a record saved without
        /// setting it carries its creation time.
        /// </summary>
        [ORMField]
        private DateTime executionDateTime = DateTime.Now;
        [ORMField(typeof(TextFieldConverter))]
        private string ruleText;
        [ORMField(typeof(TextFieldConverter))]
        private string rulePlainText;
        [ORMField]
        private string _parentAuditId;
        [ORMField(typeof(TextFieldConverter))]
        private string _resultData;
        [ORMField(typeof(TextFieldConverter))]
        private string resultDataPlainText;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string AuditId
        {
            get { return auditId; }
            set { auditId = value; }
        }

        public string AuditName
        {
            get { return auditName; }
            set { auditName = value; }
        }

        public string RuleId
        {
            get { return ruleId; }
            set { ruleId = value; }
        }
        public string RuleName
        {
            get { return ruleName; }
            set { ruleName = value; }
        }
        public string EntityFolderId
        {
            get { return entityFolderID; }
            set { entityFolderID = value; }
        }

        /// <summary>
        /// The outcome of the rule for the audited run.
        /// </summary>
        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
        
        public DateTime ExecutionDateTime
        {
            get { return executionDateTime; }
            set { executionDateTime = value; }
        }

        public string RuleText
        {
            get { return ruleText; }
            set { ruleText = value; }
        }

        public string RulePlainText
        {
            get { return rulePlainText; }
            set { rulePlainText = value; }
        }

        public string ParentAuditId
        {
            get { return _parentAuditId; }
            set { _parentAuditId = value; }
        }

        public string ResultData
        {
            get { return _resultData; }
            set { _resultData = value; }
        }

        public string ResultDataPlainText
        {
            get { return resultDataPlainText; }
            set { resultDataPlainText = value; }
        }

        public string GetEntityShortName()
        {
            return "Rule Result";
        }

        public string GetEntityDescription()
        {
            return ruleText;
        }

        /// <summary>
        /// Returns the same single edit action for ruleId whatever the user context or requested
        /// action types are.
        /// </summary>
        public TorveNor.ServiceLayer.Actions.BaseActionType[] GetEntityActions(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            return new TorveNor.ServiceLayer.Actions.BaseActionType[] { new EditRuleAction(ruleId) };
        }
    }

    [Writable]
    [Design.Report.AutoRegisterReportElement("Rule Audit History", "Infrastructure")]
    public class RuleAuditHistoryDataSource : BaseORMReportSource<RuleAuditHistory>
    {
        /// <summary>
        /// Turns on ExposeActions; everything else comes from
        /// BaseORMReportSource&lt;RuleAuditHistory&gt;.
        /// </summary>
        public RuleAuditHistoryDataSource()
        {
            ExposeActions = true;
        }
    }
}
