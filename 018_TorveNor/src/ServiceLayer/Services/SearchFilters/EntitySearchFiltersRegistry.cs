using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Maps element types, sub-element type names and behavior type names to filter class full
    /// names.
    /// </summary>
    public static class EntitySearchFiltersRegistry
    {
        #region Private Static fields

        /// <summary>
        /// Filled only by the static constructor; no public method registers element types.
        /// </summary>
        private static Dictionary<ElementType, string> elementTypeFilters = new Dictionary<ElementType, string>();

        /// <summary>
        /// Keys compare with the default case-sensitive string comparer, so "text" does not match
        /// "Text".
        /// </summary>
        private static Dictionary<string, string> subElementTypeFilters = new Dictionary<string, string>();

        /// <summary>
        /// Keys are behavior full type names; these and the registered names must match exactly.
        /// </summary>
        private static Dictionary<string, string> behaviorFilters = new Dictionary<string, string>();

        /// <summary>
        /// Logs lookup misses just before the matching exception is thrown.
        /// </summary>
        private static Log log = new Log(typeof(EntitySearchFiltersRegistry));
        #endregion

        #region Static Constructor

        /// <summary>
        /// This static constructor builds:
        /// 1) The dictionary that maps element types to filter names
        /// 2) The dictionary that maps subElement types to filter names
        /// 3) The dictionary that maps flow behaviors to filter names
        /// </summary>
        static EntitySearchFiltersRegistry()
        {
            // Dictionary.Add throws on a repeated key. A duplicate here fails the static
            // constructor and leaves the whole class unusable.
            elementTypeFilters.Add(ElementType.Sync, typeof(SyncElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Flow,  typeof(FlowElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Rule,  typeof(RuleElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Report,  typeof(ReportElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.TextMerge,  typeof(TextMergeElementTypeFilter).FullName);            
            elementTypeFilters.Add(ElementType.Page,  typeof(PageElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Template,  typeof(TemplateElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Form,  typeof(FormElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.FormBackground,  typeof(FormBackgroundElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.EndForm,  typeof(EndFormElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.UserControl,  typeof(UserControlElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.UserControlRepeater,  typeof(UserControlRepeaterElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.AgentFlow,  typeof(AgentFlowElementTypeFilter).FullName);            
            elementTypeFilters.Add(ElementType.TruthTable,  typeof(TruthTableElementTypeFilter).FullName);

            // Sub-element keys are plain names, plus "name|empty" variants for lookups that also
            // include empty values.
            subElementTypeFilters.Add("Text", typeof(TextSubElementTypeFilter).FullName);
            subElementTypeFilters.Add("Cell", typeof(CellSubElementTypeFilter).FullName);
            // Composite key produced by GetSubElementTypeFilterName("Text", true).
            subElementTypeFilters.Add("Text|empty", typeof(TextOrEmptySubElementTypeFilter).FullName);
            subElementTypeFilters.Add("PrintPageTemplate", typeof(PrintPageTemplateSubElementTypeFilter).FullName);
            subElementTypeFilters.Add("ReportPage", typeof(ReportPageSubElementTypeFilter).FullName);

            // Each key must equal the behavior's full type name as passed to
            // GetBehaviorFilterName.
            behaviorFilters.Add("TorveNor.Design.Flow.ConverterFlowBehavior", typeof(ConverterFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.ServiceLayer.Services.Email.EmailResponseFlowBehavior", typeof(EmailResponseFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Form.FormRuleBehavior", typeof(FormRuleBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CoreRuleSteps.EvaluateRuleFlowBehavior", typeof(EvaluateRuleFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.ServiceLayer.Services.Notifications.NotificationFlowBehavior", typeof(NotificationFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.ServiceLayer.Services.Notifications.SendNotificationFlowBehavior", typeof(SendNotificationFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.ReplaceStringFlowBehavior", typeof(ReplaceStringFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Report.InlineFields.ReportInlinefieldFlowBehavior", typeof(ReportInlinefieldFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CoreSteps.FormAssignmentHandlerFlowBehavior", typeof(FormAssignmentHandlerFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Report.ReportOutputFlowBehavior", typeof(ReportOutputFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps.ODBCMetadataFlowBehavior", typeof(ODBCMetadataFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Data.Messaging.MessageQueueFlowBehavior", typeof(MessageQueueFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Report.ReportSelectedRowFlowBehavior", typeof(ReportSelectedRowFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Report.ReportFieldActionFlowBehavior", typeof(ReportFieldActionFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CoreRuleSteps.DataMatchRule.RuleEngineExtensionRuleBehavior", typeof(DataMatchRuleBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Report.ExportedReportFlowBehavior", typeof(ExportedReportFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CoreSteps.CustomEmailParsingFlowBehavior", typeof(CustomEmailParsingFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Data.Caching.Interface.CacheFetchFlowBehavior", typeof(CacheFetchFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CoreSteps.TransformFlowForListBehavior", typeof(TransformFlowForListBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.UnitTestRuleBehavior", typeof(UnitTestRuleBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.RuleUnitTestRuleBehavior", typeof(RuleUnitTestRuleBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.FlowUnitTestRuleBehavior", typeof(FlowUnitTestRuleBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CoreSteps.Metro.TileReturnFlowBehavior", typeof(TileReturnFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Report.ReportGroupActionFlowBehavior", typeof(ReportGroupActionFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CoreSteps.FormAutoCompleteFlowBehavior", typeof(FormAutoCompleteFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.EnabledRuleBehavior", typeof(EnabledRuleBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.DataStructure.DataMemberVisibilityRule", typeof(DataMemberVisibilityRuleBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.ReportColorFlowBehavior", typeof(ReportColorFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.ReportIconFlowBehavior", typeof(ReportIconFlowBehaviourFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Form.FormValidationFlowBehavior", typeof(FormValidationFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.SubDialogDataFlowBehaviour", typeof(SubDialogDataFlowBehaviourFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CollectionSortFlowBehavior", typeof(CollectionSortFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CollectionFilterFlowBehavior", typeof(CollectionFilterFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogFolderBehavior", typeof(ServiceCatalogFolderBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.ComponentData.UserDefinedFormBehavior", typeof(UserDefinedFormBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.ComponentData.DataRepeaterFormBehavior", typeof(DataRepeaterFormBehaviorFilter).FullName);
        }

        #endregion

        #region Public Registry methods

        /// <summary>
        /// Method used to register new filters for subElement types.
        /// </summary>
        /// <param name="subElementType">Sub element type to look for.</param>
        /// <param name="filterTypeName">Filter type (full type name) to use while filtering.</param>
        public static void RegisterSubElementTypeFilter(string subElementType, string filterTypeName)
        {
            // Insert or replace: a later registration overwrites an earlier one, built-ins
            // included. A null key throws ArgumentNullException.
            if (!subElementTypeFilters.ContainsKey(subElementType))
                subElementTypeFilters.Add(subElementType, filterTypeName);
            else
                subElementTypeFilters[subElementType] = filterTypeName;
        }

        /// <summary>
        /// Method used to register new filters for flow behaviors.
        /// </summary>
        /// <param name="behaviorTypeName">Full type name of the behavior.</param>
        /// <param name="filterTypeName">Full type name of the filter to be used when a behavior match is used.</param>
        public static void RegisterBehaviorFilter(string behaviorTypeName, string filterTypeName)
        {
            // Insert or replace: a later registration overwrites an earlier one, built-ins
            // included. A null key throws ArgumentNullException.
            if (!behaviorFilters.ContainsKey(behaviorTypeName))
                behaviorFilters.Add(behaviorTypeName, filterTypeName);
            else
                behaviorFilters[behaviorTypeName] = filterTypeName;
        }

        #endregion

        #region Filter methods

        /// <summary>
        /// Method used to retrieve the filter name to be used for a given ElementType property.
        /// </summary>
        /// <param name="elementType">Element type to use as base for the filter.</param>
        /// <returns>Type of the filter that should be used as IEntityType filter.</returns>
        internal static string GetElementTypeFilterName(ElementType elementType)
        {
            // A type with no entry is logged and then rejected with a plain Exception; no default
            // filter is returned.
            if (!elementTypeFilters.ContainsKey(elementType))
            {
                log.LogError(typeof(EntitySearchFiltersRegistry), "There is no filter for ElementType: " + elementType);
                throw new Exception("There is no filter for ElementType: " + elementType);
            }

            return elementTypeFilters[elementType];
        }

        /// <summary>
        /// Method used to retrieve the filter name to be used for a given behavior type.
        /// </summary>
        /// <param name="behaviorTypeFullName">Behavior type to use as base for the filter.</param>
        /// <returns>Type of the filter that should be used as IEntityType filter.</returns>
        internal static string GetBehaviorFilterName(string behaviorTypeFullName)
        {
            // Unknown behavior names are logged, then rejected with a plain Exception; no fallback
            // is used.
            if (!behaviorFilters.ContainsKey(behaviorTypeFullName))
            {
                log.LogError(typeof(EntitySearchFiltersRegistry), "There is no filter for behavior type: " + behaviorTypeFullName);
                throw new Exception("There is no filter for behavior type: " + behaviorTypeFullName);
            }

            return behaviorFilters[behaviorTypeFullName];
        }

        /// <summary>
        /// Method used to retrieve the filter name to be used for a given SubElementType property.
        /// </summary>
        /// <param name="subElementType">SubElement type to use as base for the filter.</param>
        /// <param name="includeEmptySubElementType">Indicates that the filter should include (or not) results with empty SubElementType values</param>
        /// <returns>Type of the filter that should be used as IEntityType filter.</returns>
        internal static string GetSubElementTypeFilterName(string subElementType, bool includeEmptySubElementType = false)
        {
            // ("Cell", false) gives key "Cell"; ("Text", true) gives "Text|empty". Only Text has a
            // built-in "|empty" entry.
            string key = !includeEmptySubElementType ? subElementType : string.Format("{0}|empty", subElementType);
            if (!subElementTypeFilters.ContainsKey(key))
            {
                // The log shows the caller's name, but the exception shows the composite key
                // actually looked up.
                log.LogError(typeof(EntitySearchFiltersRegistry), "There is no filter for SubElementType: " + subElementType + (includeEmptySubElementType ? " (including empty)" : string.Empty));
                throw new Exception("There is no filter with key: " + key);
            }

            return subElementTypeFilters[key];
        }

        /// <summary>
        /// Method used to translate element types, sub element types and behaviors to filter names.
        /// </summary>
        /// <param name="elementTypes">Element types that track records should be registered under.</param>        
        /// <param name="subElementType">Sub element type that track records should be registered under.</param>
        /// <param name="includeEmptySubElementType">Indicates if the sub element type should be ignored when its value is empty or not.</param>
        /// <param name="behaviorTypeName">Behavior type that track records should be registered under.</param>
        /// <returns>Array of filter names applicable for the entity</returns>
        public static string[] BuildElementRegistrationFilters(ElementType[] elementTypes, string subElementType = null, bool includeEmptySubElementType = false, string behaviorTypeName = null)
        {
            // Filter names are added in a fixed order: element types, then sub-element type, then
            // behavior.
            List<string> filterNames = new List<string>();

            // Element types are skipped when ArrayUtilities.IsEmpty reports the array empty.
            if (!ArrayUtilities.IsEmpty(elementTypes))
            {
                foreach (ElementType elementType in elementTypes)
                {
                    // A repeated element type adds its filter name again. An unmapped one throws,
                    // and no partial result is returned.
                    filterNames.Add(GetElementTypeFilterName(elementType));
                }
            }

            // Null or empty input skips the sub-element filter, so includeEmptySubElementType then
            // has no effect.
            if (!String.IsNullOrEmpty(subElementType))
            {
                filterNames.Add(GetSubElementTypeFilterName(subElementType, includeEmptySubElementType));
            }

            // Null or empty input skips the behavior filter.
            if (!String.IsNullOrEmpty(behaviorTypeName))
            {
                filterNames.Add(GetBehaviorFilterName(behaviorTypeName));
            }

            // With no inputs given, the result is an empty array, not null.
            return filterNames.ToArray();
        }

        #endregion
    }
}
