/*
 * Search filters that pick element registrations by behavior type. Most of them only pass
 * BaseElementBehaviorFilter the full type name of one behavior, such as ODBC metadata, e-mail,
 * report, tile, form, trigger, project creation or check-in flows. The base class does the
 * matching, and these classes only fix which name it works from.
 * LinkedRuleActionFlowBehaviorFilter has logic of its own. It keeps the DefaultFlowBehavior match
 * and, given a linked rule id, also accepts linked rule action registrations whose id starts with
 * that id. It applies this in memory through IsAvailableInResults and in SQL through Apply, which
 * puts all its conditions into one OR set.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.Messaging;
using TorveNor.Data.Caching.Interface;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Form;
using TorveNor.Design.DataStructure;
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Report;
using TorveNor.Utilities;
using TorveNor.Design.Flow.DiagramTile;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.ServiceLayer.Services.DesignerRepository.Actions;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.Design.Flow.Behaviors;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer.Services;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Declares IEntitySearchFilter as well as inheriting BaseElementBehaviorFilter, like the other
    /// single-type filters here; all it sets is the behavior type name the base filter works from.
    /// </summary>
    public class ODBCMetadataFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public ODBCMetadataFlowBehaviorFilter() : base(typeof(ODBCMetadataFlowBehavior).FullName) { }
    }

    public class EmailResponseFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public EmailResponseFlowBehaviorFilter() : base(typeof(EmailResponseFlowBehavior).FullName) { }
    }

    // Message Queue integration filter
    public class MessageQueueFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public MessageQueueFlowBehaviorFilter() : base(typeof(MessageQueueFlowBehavior).FullName) { }
    }

    //Report Row Clicked Steps
    public class ReportSelectedRowFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public ReportSelectedRowFlowBehaviorFilter() : base(typeof(ReportSelectedRowFlowBehavior).FullName) { }
    }

    public class ReportFieldActionFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public ReportFieldActionFlowBehaviorFilter() : base(typeof(ReportFieldActionFlowBehavior).FullName) { }
    }

    public class CustomEmailParsingFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public CustomEmailParsingFlowBehaviorFilter() : base(typeof(CustomEmailParsingFlowBehavior).FullName) { }
    }
    // Cache integration filter
    public class CacheFetchFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public CacheFetchFlowBehaviorFilter() : base(typeof(CacheFetchFlowBehavior).FullName) { }
    }

    public class TileReturnFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public TileReturnFlowBehaviorFilter() : base(typeof(TileReturnFlowBehavior).FullName) { }
    }

    public class TilesReturnFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public TilesReturnFlowBehaviorFilter() : base(typeof(TilesReturnFlowBehavior).FullName) { }
    }

    public class TransformFlowForListBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public TransformFlowForListBehaviorFilter() : base(typeof(TransformFlowForListBehavior).FullName) { }
    }

    public class ReportGroupActionFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public ReportGroupActionFlowBehaviorFilter() : base(typeof(ReportGroupActionFlowBehavior).FullName) { }
    }

    public class FormAutoCompleteFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public FormAutoCompleteFlowBehaviorFilter() : base(typeof(FormAutoCompleteFlowBehavior).FullName) { }
    }

    public class EnabledRuleBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public EnabledRuleBehaviorFilter() : base(typeof(EnabledRuleBehavior).FullName) { }
    }

    public class DataMemberVisibilityRuleBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public DataMemberVisibilityRuleBehaviorFilter() : base(typeof(DataMemberVisibilityRule).FullName) { }
    }

    public class ReportColorFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public ReportColorFlowBehaviorFilter() : base(typeof(ReportColorFlowBehavior).FullName) { }
    }

    public class ReportIconFlowBehaviourFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public ReportIconFlowBehaviourFilter() : base(typeof(ReportIconFlowBehavior).FullName) { }
    }

    public class SubDialogDataFlowBehaviourFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public SubDialogDataFlowBehaviourFilter() : base(typeof(SubDialogDataFlowBehaviour).FullName) { }
    }

    public class CollectionSortFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public CollectionSortFlowBehaviorFilter() : base(typeof(CollectionSortFlowBehavior).FullName) { }
    }

    public class CollectionFilterFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public CollectionFilterFlowBehaviorFilter() : base(typeof(CollectionFilterFlowBehavior).FullName) { }
    }
    public class FormValidationFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public FormValidationFlowBehaviorFilter() : base(typeof(FormValidationFlowBehavior).FullName) { }
    }

    public class UserDefinedFormBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        /// <summary>
        /// The ComponentData prefix fixes which UserDefinedFormBehavior type supplies the name, in
        /// the same way as the fully qualified trigger types below.
        /// </summary>
        public UserDefinedFormBehaviorFilter() : base(typeof(ComponentData.UserDefinedFormBehavior).FullName) { }
    }

    public class DataRepeaterFormBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public DataRepeaterFormBehaviorFilter() : base(typeof(DataRepeaterFormBehavior).FullName) { }
    }

    public class BeforeStepTriggerBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        /// <summary>
        /// Fully qualified, so the type is taken from TorveNor.Design.Flow and not from any other
        /// imported namespace.
        /// </summary>
        public BeforeStepTriggerBehaviorFilter() : base(typeof(TorveNor.Design.Flow.BeforeStepTriggerBehavior).FullName) { }
    }

    public class AfterStepTriggerBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public AfterStepTriggerBehaviorFilter() : base(typeof(TorveNor.Design.Flow.AfterStepTriggerBehavior).FullName) { }
    }
    public class ErrorTriggerBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public ErrorTriggerBehaviorFilter() : base(typeof(TorveNor.Design.Flow.ErrorTriggerBehavior).FullName) { }
    }
    public class DiagramTileFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public DiagramTileFlowBehaviorFilter() : base(typeof(DiagramTileFlowBehavior).FullName) { }
    }

    public class FlowExecutionTileActionFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public FlowExecutionTileActionFlowBehaviorFilter() : base(typeof(FlowExecutionTileActionFlowBehavior).FullName) { }
    }
    
    public class FormDataFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public FormDataFlowBehaviorFilter() : base(typeof(FormDataFlowBehavior).FullName) { }
    }

    public class ProcessFolderAwareFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        /// <summary>
        /// The name passed on comes from ProcessFolderDataAwareFlow, so renaming that type changes
        /// what this filter selects, while the filter's own class name stays as it is.
        /// </summary>
        public ProcessFolderAwareFlowBehaviorFilter() : base(typeof(ProcessFolderDataAwareFlow).FullName) { }
    }

    /// <summary>
    /// Matches DefaultFlowBehavior registrations and, when a linked rule id is given, also linked
    /// rule action registrations whose id starts with that id. Unlike the filters above, it does
    /// not declare IEntitySearchFilter.
    /// </summary>
    public class LinkedRuleActionFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        /// <summary>
        /// Left null by the parameterless constructor; when it is null or empty, only the base
        /// behavior-type conditions apply.
        /// </summary>
        private string linkedRuleId;
        /// <summary>
        /// Gives the base no type names and leaves linkedRuleId null, so only what the base filter
        /// does with an empty list applies.
        /// </summary>
        public LinkedRuleActionFlowBehaviorFilter() : base(Array.Empty<string>()) { }
        public LinkedRuleActionFlowBehaviorFilter(string linkedRuleId) : base(typeof(DefaultFlowBehavior).FullName)
        {
            this.linkedRuleId = linkedRuleId;
        }

        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            // Anything that is not an ElementRegistration is rejected before either branch is
            // tried.
            if (!(entity is ElementRegistration elementRegistration))
            {
                return false;
            }
            // && binds tighter than ||, so the entity passes either through the base behavior
            // check or through all three linked-rule tests together: the id is not null, the
            // entity id starts with it, and the behavior type name equals
            // LinkedRuleActionFlowBehavior's. Example: linkedRuleId "R7" lets a linked rule action
            // with id "R7-2" through even when the base check fails.
            return base.IsAvailableInResults(entity) || linkedRuleId != null && entity.GetEntityId().StartsWith(linkedRuleId) && elementRegistration.BehaviorType == typeof(TorveNor.Design.Flow.RuleAction.LinkedRuleActionFlowBehavior).FullName;
        }

        /// <summary>
        /// Adds a single entry to the statement's top-level condition list; with no linked rule id,
        /// that set wraps the base conditions alone.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            //ORM doesn't allow adding more OR operator conditions to the query. 
            //So we add an OR set and then add all conditions using the original OR.

            statement.WhereConditions.WhereConditions.Add(new OrWhereSet(GetWhereConditions(statement.PrimaryTable.AliasName)));
        }

        /// <summary>
        /// Private and called explicitly from Apply; base.GetWhereConditions supplies the
        /// behavior-type conditions, and the linked-rule prefix test is added to them.
        /// </summary>
        private WhereCondition[] GetWhereConditions(string tableName)
        {
            WhereCondition[] originalConditions = base.GetWhereConditions(tableName);

            // Without a linked rule id there is nothing to add, so the base conditions are
            // returned as they are.
            if (string.IsNullOrEmpty(linkedRuleId))
            {
                return originalConditions;
            }

            // Within this method, the driver built from the current database type and connection
            // string is used only to get the column name in the form that database needs.
            DataBaseTypeEnum dataBaseType = Settings.GetSettings().DataBaseType;
            string connectionString = Settings.GetSettings().DatabaseConnectString;
            IORMDatabaseInterface database = DatabaseDriversHelper.GetDriver(dataBaseType, connectionString, null);

            string componentIdField = database.GetSafeFieldName("component_registration_id", false);
            // Example: alias "er" gives "er." followed by the driver's safe form of
            // component_registration_id. The condition then matches rows whose value starts with
            // linkedRuleId, so "R7" matches "R7-2".
            string completeTableName = $"{tableName}.{componentIdField}";

            FieldWhereCondition condition = new FieldWhereCondition(completeTableName, QueryMatchType.StartsWith, linkedRuleId);
            // Returns the result of Add rather than originalConditions, so the caller receives the
            // base conditions plus this one.
            return originalConditions.Add(condition);
        }
    }

    /// <summary>
    /// The project creation and check-in filters below follow the same one-type pattern as those at
    /// the top of the file.
    /// </summary>
    public class BeforeProjectCreationFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public BeforeProjectCreationFlowBehaviorFilter() : base(typeof(BeforeProjectCreationFlowBehavior).FullName) { }
    }

    public class AfterProjectCreationFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public AfterProjectCreationFlowBehaviorFilter() : base(typeof(AfterProjectCreationFlowBehavior).FullName) { }
    }
    
    public class BeforeCheckinFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public BeforeCheckinFlowBehaviorFilter() : base(typeof(BeforeCheckinFlowBehavior).FullName) { }
    }

    public class AfterCheckinFlowBehaviorFilter : BaseElementBehaviorFilter, IEntitySearchFilter
    {
        public AfterCheckinFlowBehaviorFilter() : base(typeof(AfterCheckinFlowBehavior).FullName) { }
    }

}
