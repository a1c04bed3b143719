/*
 * Maps search criteria to the full type names of filter classes, using three static tables filled
 * by the static constructor: one for element types, one for sub-element type keys and one for
 * behavior type names. BuildFilterNames looks up one name per element type, then optionally a
 * sub-element filter and a behavior filter, and returns them in that order.
 * RegisterSubElementTypeFilter and RegisterBehaviorFilter add or overwrite entries at run time,
 * while element type entries come only from the static constructor. Any lookup that misses logs an
 * error and throws.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.InlineFields;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.CoreIntegrationSteps;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.Notifications;

namespace TorveNor.ServiceLayer.Services.SearchFilters{
    public static class ElementRegistrationFiltersRegistry{
        /// <summary>
        /// Values are filter type full names kept as strings, not Type objects.
        /// </summary>
        private static Dictionary<ElementType, string> elementTypeFilters = new Dictionary<ElementType, string>();
        /// <summary>
        /// Keys are sub-element type names, plus composed keys of the form name + "|empty" that are
        /// looked up when empty sub-element types are included.
        /// </summary>
        private static Dictionary<string, string> subElementTypeFilters = new Dictionary<string, string>();
        /// <summary>
        /// Keys are behavior type full names written as literals, matched with the default
        /// case-sensitive ordinal string comparison, so callers must pass the exact full name.
        /// </summary>
        private static Dictionary<string, string> behaviorFilters = new Dictionary<string, string>();
        private static Log log = new Log(typeof(ElementRegistrationFiltersRegistry));

        /// <summary>
        /// Runs once before the class is first used. Add throws on a duplicate key, so each key may
        /// appear only once here; the Register methods can later replace these defaults.
        /// </summary>
        static ElementRegistrationFiltersRegistry(){
            // element  type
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

            // sub type
            subElementTypeFilters.Add("Text", typeof(TextSubElementTypeFilter).FullName);
            subElementTypeFilters.Add("Cell", typeof(CellSubElementTypeFilter).FullName);
            // Only Text has an |empty variant here, so a request for Cell with
            // includeEmptySubElementType true looks for "Cell|empty" and throws unless that key is
            // registered.
            subElementTypeFilters.Add("Text|empty", typeof(TextOrEmptySubElementTypeFilter).FullName);
            subElementTypeFilters.Add("PrintPageTemplate", typeof(PrintPageTemplateSubElementTypeFilter).FullName);
            subElementTypeFilters.Add("ReportPage", typeof(ReportPageSubElementTypeFilter).FullName);

            // behavior type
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
            behaviorFilters.Add(
                "TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps.ODBCMetadataFlowBehavior",
                typeof(ODBCMetadataFlowBehaviorFilter).FullName);
            behaviorFilters.Add(
                "TorveNor.Design.Report.ReportSelectedRowFlowBehavior", 
                typeof(ReportSelectedRowFlowBehaviorFilter).FullName);
            behaviorFilters.Add(
                "TorveNor.Design.Report.ReportFieldActionFlowBehavior",
                typeof(ReportFieldActionFlowBehaviorFilter).FullName);
        }
        
        /// <summary>
        /// Adds or overwrites an entry. Registering a key such as "Cell|empty" is how a sub type
        /// gains an include-empty filter, because lookups build that key by appending "|empty".
        /// </summary>
        public static void RegisterSubElementTypeFilter(string subElementType, string filterTypeName)
        {
            if (!subElementTypeFilters.ContainsKey(subElementType))
                subElementTypeFilters.Add(subElementType, filterTypeName);
            else
            {
                subElementTypeFilters[subElementType] = filterTypeName;
            }
        }

        /// <summary>
        /// Uses the same add-or-replace rule as sub types, so the last registration for a behavior
        /// name wins.
        /// </summary>
        public static void RegisterBehaviorFilter(string behaviorTypeName, string filterTypeName)
        {
            if (!behaviorFilters.ContainsKey(behaviorTypeName))
                behaviorFilters.Add(behaviorTypeName, filterTypeName);
            else
            {
                behaviorFilters[behaviorTypeName] = filterTypeName;
            }
        }

        /// <summary>
        /// Logs, then throws a plain Exception for any ElementType value that was not added in the
        /// static constructor.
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

        private static string GetBehaviorFilterName(string behaviorTypeFullName)
        {
            if (!behaviorFilters.ContainsKey(behaviorTypeFullName))
            {
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "There is no filter for behavior type: " + behaviorTypeFullName);
                throw new Exception("There is no filter for behavior type: " + behaviorTypeFullName);
            }
            return behaviorFilters[behaviorTypeFullName];
        }
        
        /// <summary>
        /// The flag chooses the key: "Text" with includeEmptySubElementType true becomes
        /// "Text|empty", and with false it stays "Text". On a miss, the log message names the plain
        /// sub type while the exception names the composed key.
        /// </summary>
        private static string GetSubElementTypeFilterName(string subElementType, bool includeEmptySubElementType=false)
        {
            var subElementTypeKey = !includeEmptySubElementType
                ? subElementType
                : $"{subElementType}|empty";
            if (!subElementTypeFilters.ContainsKey(subElementTypeKey))
            {
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "There is no filter for SubElementType: " + subElementType + (includeEmptySubElementType ? " (including empty)" : string.Empty));
                throw new Exception("There is no filter with key: " + subElementTypeKey);
            }
            return subElementTypeFilters[subElementTypeKey];
        }

        /// <summary>
        /// The result order is fixed: one entry per element type in array order, with duplicates
        /// kept, then the sub type filter, then the behavior filter. For example, [Flow, Rule],
        /// "Text", true, null gives the Flow and Rule filter names followed by the full name of
        /// TextOrEmptySubElementTypeFilter. includeEmptySubElementType has no effect when
        /// subElementType is null or empty.
        /// </summary>
        public static string[] BuildFilterNames(ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType, string behaviorTypeName)
        {
            List<string> filterNames = new List<string>();

            // element types
            if (Utilities.ArrayUtilities.IsEmpty(elementTypes))
            {
                // A null or empty element type array fails before any lookup, so every returned
                // array starts with at least one element type filter.
                log.LogError(typeof(ElementRegistrationFiltersRegistry), "No element types provided to build filters.");
                throw new Exception("Element types are not provided to build filters");
            }
            
            // If an element type has no filter, the throw happens mid-loop and the names gathered
            // so far are discarded.
            foreach (ElementType elementType in elementTypes)
            {
                filterNames.Add(GetElementTypeFilterName(elementType));
            }

            // sub types
            if (!string.IsNullOrEmpty(subElementType))
            {
                // Skipped for a null or empty sub type; otherwise a missing key throws.
                filterNames.Add(GetSubElementTypeFilterName(subElementType, includeEmptySubElementType));
            }

            // behavior types
            if (!string.IsNullOrEmpty(behaviorTypeName))
            {
                // Behavior names must be full type names, such as
                // "TorveNor.Design.Report.ReportOutputFlowBehavior"; a short name misses and
                // throws.
                filterNames.Add(GetBehaviorFilterName(behaviorTypeName));
            }

            return filterNames.ToArray();
        }
    }
}
