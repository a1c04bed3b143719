/*
 * Maps element types, sub-element types and behavior type names to the full type names of search
 * filters, then combines them into one filter-name list for a search. The static constructor fills
 * all three tables with defaults. Sub-element and behavior entries can be added or replaced at run
 * time, while element-type entries come only from the constructor. BuildFilterNames looks up each
 * requested key, and it logs and throws as soon as one has no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public static class ElementRegistrationFiltersRegistry
    {
        #region Member variables
        /// <summary>
        /// Maps an element type to a filter type name; no public method writes to it, so only the
        /// entries added in the static constructor exist.
        /// </summary>
        private static Dictionary<ElementType, string> elementTypeFilters = new Dictionary<ElementType, string>();
        /// <summary>
        /// Keys are sub-element type names, or a name followed by |empty for the variant that also
        /// accepts an empty sub-element type.
        /// </summary>
        private static Dictionary<string, string> subElementTypeFilters = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by the full type name of a behavior, held as a string.
        /// </summary>
        private static Dictionary<string, string> behaviorFilters = new Dictionary<string, string>();

        private static Log log = new Log(typeof(ElementRegistrationFiltersRegistry));
        #endregion

        #region Constructors
        /// <summary>
        /// Runs once before the class is first used and fills all three tables; a key repeated here
        /// would make Dictionary.Add throw and the type fail to initialize.
        /// </summary>
        static ElementRegistrationFiltersRegistry() 
            // Prepopulate filtersregistry with default Element Type filters
        {
            elementTypeFilters.Add(ElementType.Sync, typeof(SyncElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Flow, typeof(FlowElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Rule, typeof(RuleElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Report, typeof(ReportElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.TextMerge, typeof(TextMergeElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Page, typeof(PageElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Template, typeof(TemplateElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.Form, typeof(FormElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.FormBackground, typeof(FormBackgroundElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.EndForm, typeof(EndFormElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.AgentFlow, typeof(AgentFlowElementTypeFilter).FullName);
            elementTypeFilters.Add(ElementType.TruthTable, typeof(TruthTableElementTypeFilter).FullName);

            // Prepopulate filtersregistry with default Sub Element Type filters
            subElementTypeFilters.Add("Text", typeof(TextSubElementTypeFilter).FullName);
            subElementTypeFilters.Add("Cell", typeof(CellSubElementTypeFilter).FullName);
            subElementTypeFilters.Add("Text|empty", typeof(TextOrEmptySubElementTypeFilter).FullName);
            subElementTypeFilters.Add("PrintPageTemplate", typeof(PrintPageTemplateSubElementTypeFilter).FullName);
            subElementTypeFilters.Add("ReportPage", typeof(ReportPageSubElementTypeFilter).FullName);

            // Prepopulate filtersregistry with default Behavior filters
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
            behaviorFilters.Add("TorveNor.Design.Report.ReportSelectedRowFlowBehavior", typeof(ReportSelectedRowFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Report.ReportFieldActionFlowBehavior", typeof(ReportFieldActionFlowBehaviorFilter).FullName);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Registers a new SubElementType filter
        /// </summary>
        public static void RegisterSubElementTypeFilter(string subElementType, string filterTypeName)
        {
            // If there exists an entry for the sub element type, overwrite the filter type
            if (!(subElementTypeFilters.ContainsKey(subElementType)))
                subElementTypeFilters.Add(subElementType, filterTypeName);
            else
            {
                // Need to show intention to overwrite existing filter
                subElementTypeFilters[subElementType] = filterTypeName;
            }
        }
       
        /// <summary>
        /// Registers a new Behavior filter
        /// </summary>
        public static void RegisterBehaviorFilter(string behaviorTypeName, string filterTypeName)
        {
            // Adds the behavior key or replaces its filter, so the last registration for a name
            // wins; sub-element registration works the same way.
            if (!(behaviorFilters.ContainsKey(behaviorTypeName)))
                behaviorFilters.Add(behaviorTypeName, filterTypeName);
            else
            {
                // Need to show intention to overwrite existing filter
                behaviorFilters[behaviorTypeName] = filterTypeName;
            }
        }
		#endregion

        #region Private methods
        /// <summary>
        /// Logs and throws a plain Exception for an unregistered type rather than skipping it, so a
        /// request with an unknown element type fails as a whole.
        /// </summary>
        private static string GetElementTypeFilterName(ElementType elementType)
        {
            if (!elementTypeFilters.ContainsKey(elementType))
            {
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "There is no filter for ElementType: " + elementType);
                throw new Exception("There is no filter for ElementType: " + elementType);
            }
            return elementTypeFilters[elementType];
        }
       
        /// <summary>
        /// The lookup matches the exact full type name string with the default comparer, so a short
        /// name or a name in different casing is not found.
        /// </summary>
        private static string GetBehaviorFilterName(string behaviorTypeFullName)
        {
            if (!behaviorFilters.ContainsKey(behaviorTypeFullName))
            {
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "There is no filter for behavior type: " + behaviorTypeFullName);
                throw new Exception("There is no filter for behavior type: " + behaviorTypeFullName);
            }
            return behaviorFilters[behaviorTypeFullName];
        }

        private static string GetSubElementTypeFilterName(string subElementType, bool includeEmptySubElementType = false)
        {
            // Example: Text with includeEmptySubElementType true looks up Text|empty and returns
            // TextOrEmptySubElementTypeFilter; Cell with true looks up Cell|empty, which has no
            // default entry and throws unless it has been registered.
            string filterKey = !includeEmptySubElementType ? subElementType : $"{subElementType}|empty";
            if (!subElementTypeFilters.ContainsKey(filterKey))
            {
                // The log names the requested sub-element type, while the thrown message names the
                // composed key.
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "There is no filter for SubElementType: " + subElementType + (includeEmptySubElementType ? " (including empty)" : string.Empty));
                throw new Exception("There is no filter with key: " + filterKey);
            }
            return subElementTypeFilters[filterKey];
        }
        #endregion
		
		#region Filter building
        /// <summary>
        /// Returns filter names in a fixed order: one per element type in input order, then the
        /// sub-element filter, then the behavior filter. Repeated element types give repeated
        /// names. Example: Flow and Rule with Text, false and no behavior yields the Flow, Rule and
        /// Text filter names.
        /// </summary>
        public static string[] BuildFilterNames(ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType, string behaviorTypeName)
        {
            List<string> filterNames = new List<string>();

            // Element types are the only required input; an empty list throws before any lookup.
            if (ArrayUtilities.IsEmpty(elementTypes))
            {
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "No element types provided to build filters.");
                throw new Exception("Element types are not provided to build filters");
            }

            foreach (ElementType elementType in elementTypes)
            {
                filterNames.Add(GetElementTypeFilterName(elementType));
            }

            // A null or empty sub-element type adds no filter, and includeEmptySubElementType is
            // then ignored.
            if (!string.IsNullOrEmpty(subElementType))
            {
                filterNames.Add(GetSubElementTypeFilterName(subElementType, includeEmptySubElementType));
            }

            // Likewise, a null or empty behavior name adds no behavior filter.
            if (!string.IsNullOrEmpty(behaviorTypeName))
            {
                filterNames.Add(GetBehaviorFilterName(behaviorTypeName));
            }            

            return filterNames.ToArray();
        }
        #endregion


    }
}
