/*
 * Maps element types, sub-element type keys and behavior type names to the full names of filter
 * types, held as strings in three static dictionaries. The static constructor fills all three
 * before first use. Callers can add or replace sub-element and behavior entries later, but the
 * element-type map has no register method, so it is fixed once built. BuildFilterNames turns a
 * search request into an ordered array of filter type names. Any lookup that misses logs an error
 * and then throws, so a request fails as a whole rather than returning a partial list.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.SearchFilters.ElementTypeFilters;
using TorveNor.ServiceLayer.Services.SearchFilters.SubElementTypeFilters;
using TorveNor.ServiceLayer.Services.SearchFilters.BehaviorFilters;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;

namespace  TorveNor.ServiceLayer.Services.SearchFilters
{
    public static class ElementRegistrationFiltersRegistry
    {
        /// <summary>
        /// Keyed by the enum value; its entries come only from the static constructor.
        /// </summary>
        private static Dictionary<ElementType, string> elementTypeFilters;
        /// <summary>
        /// Keys are plain names, plus composite keys of the form name|empty for filters that also
        /// accept an empty sub-element.
        /// </summary>
        private static Dictionary<string, string> subElementTypeFilters;
        /// <summary>
        /// Keyed by a behavior's full type name written as text, so lookups match on exact
        /// spelling.
        /// </summary>
        private static Dictionary<string, string> behaviorFilters;
        private static Log log;

        /// <summary>
        /// Runs once before any member is used; Dictionary.Add throws on a repeated key, so every
        /// key listed here must be distinct.
        /// </summary>
        static ElementRegistrationFiltersRegistry()
        {
            log = new Log(typeof(ElementRegistrationFiltersRegistry));

            //Element type filters registration
            elementTypeFilters = new Dictionary<ElementType, string>();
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

            //Sub element type filters registration
            subElementTypeFilters = new Dictionary<string, string>();
            subElementTypeFilters.Add("Text", typeof(TextSubElementTypeFilter).FullName);
            subElementTypeFilters.Add("Cell", typeof(CellSubElementTypeFilter).FullName);
            // Matches the key GetSubElementTypeFilterName builds when includeEmptySubElementType
            // is true, e.g. "Text" with true becomes "Text|empty".
            subElementTypeFilters.Add("Text|empty", typeof(TextOrEmptySubElementTypeFilter).FullName);
            subElementTypeFilters.Add("PrintPageTemplate", typeof(PrintPageTemplateSubElementTypeFilter).FullName);
            subElementTypeFilters.Add("ReportPage", typeof(ReportPageSubElementTypeFilter).FullName);

            //Behaviors filters registration
            behaviorFilters = new Dictionary<string, string>();
            // Behavior keys are string literals rather than typeof names, so a renamed behavior
            // type stops matching until this text changes too.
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

        /// <summary>
        /// Adds or replaces, so the last registration for a key wins; an empty-including variant
        /// must be registered under its own "name|empty" key.
        /// </summary>
        public static void RegisterSubElementTypeFilter(string subElementType, string filterTypeName)
        {
            if (!subElementTypeFilters.ContainsKey(subElementType))
            {
                subElementTypeFilters.Add(subElementType, filterTypeName);
            }
            else
            {
                subElementTypeFilters[subElementType] = filterTypeName;
            }    
        }

        /// <summary>
        /// Same add-or-replace rule as the sub-element registration, keyed by the behavior's full
        /// type name.
        /// </summary>
        public static void RegisterBehaviorFilter(string behaviorTypeName, string filterTypeName)
        {
            if (!behaviorFilters.ContainsKey(behaviorTypeName))
            {
                behaviorFilters.Add(behaviorTypeName, filterTypeName);
            }
            else
            { 
                behaviorFilters[behaviorTypeName] = filterTypeName;
            }
        }

        /// <summary>
        /// Throws instead of returning null, so one unmapped element type makes BuildFilterNames
        /// fail for the whole request.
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

        private static string GetBehaviorFilterName(String behaviorTypeFullName)
        {
            if (!behaviorFilters.ContainsKey(behaviorTypeFullName))
            {
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "There is no filter for behavior type: " + behaviorTypeFullName);
                throw new Exception("There is no filter for behavior type: " + behaviorTypeFullName);
            }

            return behaviorFilters[behaviorTypeFullName];
        }

        /// <summary>
        /// The flag changes only the lookup key: with false "Cell" is looked up as is, with true it
        /// becomes "Cell|empty", which has no entry here and would throw.
        /// </summary>
        private static string GetSubElementTypeFilterName(string subElementType, bool includeEmptySubElementType = false)
        {
            string subElementTypeKey = !includeEmptySubElementType ? subElementType : string.Format("{0}|empty", subElementType);
            if (!subElementTypeFilters.ContainsKey(subElementTypeKey))
            {
                // The log names the raw sub-element type, while the exception below names the
                // composed key that was actually looked up.
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "There is no filter for SubElementType: " + subElementType + (includeEmptySubElementType ? " (including empty)" : string.Empty));
                throw new Exception("There is no filter with key: " + subElementTypeKey);
            }

            return subElementTypeFilters[subElementTypeKey];
        }

        /// <summary>
        /// Output order is every element-type filter in input order, then at most one sub-element
        /// filter, then at most one behavior filter. For example, [Form, Rule], "Text", true, null
        /// gives the Form and Rule element-type filter names followed by the TextOrEmpty filter
        /// name.
        /// </summary>
        public static string[] BuildFilterNames(ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType, String behaviorTypeName)
        {
            List<string> filterTypeNames = new List<string>();
            // An element-type list is required; sub-element and behavior inputs are optional.
            if (ArrayUtilities.IsEmpty(elementTypes))
            {
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "No element types provided to build filters.");
                throw new Exception("Element types are not provided to build filters");
            }

            // Repeated element types are not removed, so they yield repeated filter names.
            foreach (var currentElementType in elementTypes)
            {
                filterTypeNames.Add(GetElementTypeFilterName(currentElementType));
            }

            // When the sub-element type is null or empty, includeEmptySubElementType has no
            // effect.
            if (!String.IsNullOrEmpty(subElementType))
            {
                filterTypeNames.Add(GetSubElementTypeFilterName(subElementType, includeEmptySubElementType));
            }

            if (!String.IsNullOrEmpty(behaviorTypeName))
            {
                filterTypeNames.Add(GetBehaviorFilterName(behaviorTypeName));
            }

            // The list is returned as a new array, so callers get one that is not tied to the
            // registry's dictionaries.
            return filterTypeNames.ToArray();
        }
    }
}
