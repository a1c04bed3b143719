/*
 * Defines a stored record of one evaluated rule phrase within an audit, and exposes those records
 * as a report data source. RuleAuditPhraseHistory maps each private field to a stored column
 * through ORM attributes. Its properties are plain pass-throughs with no validation or defaults
 * beyond the field initialisers. RuleAuditPhraseHistoryDataSource adds no members of its own: the
 * generic report-source base over the entity type supplies its behaviour, and its attributes
 * register it as a report element.
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    using System;
    using System.Data;
    using System.Linq;

    using TorveNor;
    using TorveNor.Data.ORMapper;
    using TorveNor.ServiceLayer;
    using TorveNor.Design.Report;
    using TorveNor.Design.Report.Service;
    using TorveNor.Design.Report.Service.ORMFilters;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    
    /// <summary>
    /// History rows are marked not to be cached by the ORM layer.
    /// </summary>
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class RuleAuditPhraseHistory
        : BaseORMEntity 
    {
        /// <summary>
        /// Primary key of the history row; nothing in this class generates it.
        /// </summary>
        [ORMPrimaryKeyField]
        private string id;
        
        /// <summary>
        /// Stored through KeyFieldConverter, as are ruleId, entityFolderID and ruleStepId. The
        /// matching name fields are separate plain strings, so an id and its name can disagree if
        /// only one is set.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        private string auditId;

        [ORMField]
        private string auditName;
        
        [ORMField(typeof(KeyFieldConverter))]
        private string ruleId;

        [ORMField]
        private string ruleName;

        /// <summary>
        /// Unlike the other fields, this one names its column explicitly and is indexed, so lookups
        /// by folder can use the index.
        /// </summary>
        [ORMField("entity_folder_id", typeof(KeyFieldConverter))]
        [ORMFieldIndex]
        private string entityFolderID;

        [ORMField(typeof(KeyFieldConverter))]
        private string ruleStepId;
         
        /// <summary>
        /// Defaults to the moment the object is constructed, in local time from DateTime.Now, not
        /// to when it is saved. Set ExecutionDateTime to record a different time.
        /// </summary>
        [ORMField]
        private DateTime executionDateTime = DateTime.Now;
        
        // the outcome of the rule phrase
        [ORMField]
        private bool phraseResult;

        // The text of the rule phrase
        [ORMField(1000, typeof(FixedLengthStringFieldConverter))]
        private string phraseRuleText;
        
        // The actual text output from the rule phrase.
        [ORMField(1000, typeof(FixedLengthStringFieldConverter))]
        private string phraseRuleValueText;

        // The complete concatenated HTML of the var source, verb and value sources.
        [ORMField(1000, typeof(FixedLengthStringFieldConverter))]
        private string phraseRuleValueTextHTML;

        // the variable in which the data was originally stored
        // in a related/related many/entity creation
        // set by statement
        // this can be different from the Var1 if a model or create variable step
        // is used as an intermediate
        [ORMField]
        private string anchorVariableName;

        /// <summary>
        /// Stored as a plain string with no length or converter given, unlike the three 1000-length
        /// text fields above.
        /// </summary>
        [ORMField]
        private string _anchorVariableData;

        // verb
        [ORMField]
        private string verbName;

        // Variable 2
        [ORMField]
        private string _valueInfo;

        // Value
        [ORMField]
        private string _valueData;

        #region properties
        /// <summary>
        /// Each property below only reads or writes its backing field. Setting one does not save
        /// the row.
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        
        public string AuditId
        {
            get
            {
                return auditId;
            }
            set
            {
                auditId = value;
            }
        }

        public string AuditName
        {
            get
            {
                return auditName;
            }
            set
            {
                auditName = value;
            }
        }
        
        public string RuleId
        {
            get
            {
                return ruleId;
            }
            set
            {
                ruleId = value;
            }
        }

        public string RuleStepId
        {
            get
            {
                return ruleStepId;
            }
            set
            {
                ruleStepId = value;
            }
        }

        public string RuleName
        {
            get
            {
                return ruleName;
            }
            set
            {
                ruleName = value;
            }
        }

        public string EntityFolderId
        {
            get
            {
                return entityFolderID;
            }
            set
            {
                entityFolderID = value;
            }
        }
        public DateTime ExecutionDateTime
        {
            get
            {
                return this.executionDateTime;
            }
            set
            {
                this.executionDateTime = value;
            }
        }
        public bool PhraseResult
        {
            get
            {
                return phraseResult;
            }
            set
            {
                phraseResult = value;
            }
        }
        public string PhraseRuleText
        {
            get
            {
                return phraseRuleText;
            }
            set
            {
                phraseRuleText = value;
            }
        }
        public string PhraseRuleValueText
        {
            get
            {
                return phraseRuleValueText;
            }
            set
            {
                phraseRuleValueText = value;
            }
        }
        /// <summary>
        /// The property uses Html casing while its backing field keeps HTML; both refer to the same
        /// value.
        /// </summary>
        public string PhraseRuleValueTextHtml
        {
            get
            {
                return phraseRuleValueTextHTML;
            }
            set
            {
                phraseRuleValueTextHTML = value;
            }
        }
        public string AnchorVariableName
        {
            get
            {
                return anchorVariableName;
            }
            set
            {
                anchorVariableName = value;
            }
        }
       
        public string AnchorVariableData
        {
            get
            {
                return _anchorVariableData;
            }
            set
            {
                _anchorVariableData = value;
            }
        }
      
        public string VerbName
        {
            get
            {
                return verbName;
            }
            set
            {
                verbName = value;
            }
        }
      
        public string ValueInfo
        {
            get
            {
                return _valueInfo;
            }
            set
            {
                _valueInfo = value;
            }
        }
      
        public string ValueData
        {
            get
            {
                return _valueData;
            }
            set
            {
                _valueData = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Exposes the history rows as a report source titled "Rule Audit Phrase History" under the
    /// "Infrastructure" category. All querying comes from BaseORMReportSource over
    /// RuleAuditPhraseHistory, and the type is marked Writable from the configuration-storage
    /// attributes.
    /// </summary>
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    [AutoRegisterReportElement("Rule Audit Phrase History", new[] { "Infrastructure" })]
    public class RuleAuditPhraseHistoryDataSource : 
        BaseORMReportSource<RuleAuditPhraseHistory>
    {
    }
}
