/*
 * Maps element types, sub-element type names and behavior type names to the full type names of
 * search filter classes, and assembles those names into a filter list for one query. The three
 * dictionaries are static and are filled once by the static constructor.
 * RegisterSubElementTypeFilter and RegisterBehaviorFilter then add or replace entries, and the
 * change applies to every later lookup in the process. Element and sub-element lookups log and
 * throw when a key is missing, while GetElementBehaviorFilterName falls back to a composite name
 * built with EntityFilterNaming. BuildElementRegistrationFilters combines all three kinds into one
 * array.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
	public static class EntitySearchFiltersRegistry
	{
		/// <summary>
		/// Keyed by ElementType; only the types added in the static constructor have a filter, and
		/// no public method adds more.
		/// </summary>
		private static Dictionary<ElementType, string> elementTypeFilters = new Dictionary<ElementType, string>();
		/// <summary>
		/// Keys are sub-element names as callers pass them, plus "Text|empty", which is the key
		/// GetSubElementTypeFilterName forms when empty sub-elements are included.
		/// </summary>
		private static Dictionary<string, string> subElementTypeFilters = new Dictionary<string, string>();
		/// <summary>
		/// Keys are behavior type full names and values are filter type full names; the default
		/// string comparer makes lookups exact and case-sensitive.
		/// </summary>
		private static Dictionary<string, string> behaviorFilters = new Dictionary<string, string>();
		private static Log log = new Log(typeof(EntitySearchFiltersRegistry));

		/// <summary>
		/// Entries are added with Dictionary.Add, so a key listed twice here throws
		/// ArgumentException and the registry type then fails to initialize on first use.
		/// </summary>
		static EntitySearchFiltersRegistry()
		{
			//Element Types
			elementTypeFilters.Add(ElementType.Sync, typeof(SyncElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.Flow, typeof(FlowElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.Rule, typeof(RuleElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.MatrixRule, typeof(MatrixRuleElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.Report, typeof(ReportElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.TextMerge, typeof(TextMergeElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.Page, typeof(PageElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.Template, typeof(TemplateElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.Form, typeof(FormElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.FormBackground, typeof(FormBackgroundElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.EndForm, typeof(EndFormElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.UserControl, typeof(UserControlElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.UserControlRepeater, typeof(UserControlRepeaterElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.AgentFlow, typeof(AgentFlowElementTypeFilter).FullName);
			elementTypeFilters.Add(ElementType.TruthTable, typeof(TruthTableElementTypeFilter).FullName);

			//SubElementTypes
			subElementTypeFilters.Add("Text", typeof(TextSubElementTypeFilter).FullName);
			subElementTypeFilters.Add("Cell", typeof(CellSubElementTypeFilter).FullName);
			subElementTypeFilters.Add("Text|empty", typeof(TextOrEmptySubElementTypeFilter).FullName);
			subElementTypeFilters.Add("PrintPageTemplate", typeof(PrintPageTemplateSubElementTypeFilter).FullName);
			subElementTypeFilters.Add("ReportPage", typeof(ReportPageSubElementTypeFilter).FullName);

			//Behavior Filters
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
			behaviorFilters.Add("TorveNor.Design.Flow.MatrixRuleUnitTestRuleBehavior", typeof(MatrixRuleUnitTestRuleBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.Design.Flow.CoreSteps.Metro.TileReturnFlowBehavior", typeof(TileReturnFlowBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.Design.Flow.CoreSteps.Metro.TilesReturnFlowBehavior", typeof(TilesReturnFlowBehaviorFilter).FullName);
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
			behaviorFilters.Add("TorveNor.Design.Flow.BeforeStepTriggerBehavior", typeof(BeforeStepTriggerBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.Design.Flow.AfterStepTriggerBehavior", typeof(AfterStepTriggerBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.Design.Flow.ErrorTriggerBehavior", typeof(ErrorTriggerBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.ServiceLayer.Services.Accounts.LoginFlowBehavior", typeof(LoginUserFlowBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.Design.Flow.DiagramTile.DiagramTileFlowBehavior", typeof(DiagramTileFlowBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.ServiceLayer.Services.Statistics.FlowExecutionTileActionFlowBehavior", typeof(FlowExecutionTileActionFlowBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.ServiceLayer.Services.DesignerRepository.Actions.BeforeProjectCreationFlowBehavior", typeof(BeforeProjectCreationFlowBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.ServiceLayer.Services.DesignerRepository.Actions.AfterProjectCreationFlowBehavior", typeof(AfterProjectCreationFlowBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.ServiceLayer.Services.DesignerRepository.Actions.BeforeCheckinFlowBehavior", typeof(BeforeCheckinFlowBehaviorFilter).FullName);
			behaviorFilters.Add("TorveNor.ServiceLayer.Services.DesignerRepository.Actions.AfterCheckinFlowBehavior", typeof(AfterCheckinFlowBehaviorFilter).FullName);
            behaviorFilters.Add("TorveNor.Design.Flow.CoreSteps.StandardSteps.ProcessFolderDataAwareFlow", typeof(ProcessFolderAwareFlowBehaviorFilter).FullName);
        }

		/// <summary>
		/// Use this method to register a new SubElement type filter. 
		/// </summary>
		/// <param name="subElementType">The SubElement type for which you should register the filter.</param>
		/// <param name="filterTypeName">The name of the filter class to register (including namespace). The filter class should implement <see cref="IEntitySearchFilter"/>.</param>
		public static void RegisterSubElementTypeFilter(string subElementType, string filterTypeName)
		{
			// An existing key has its filter replaced, so the last registration wins. The filter
			// name is stored as given, without checking that such a type exists. Registering
			// "Text" does not change "Text|empty", because the two are separate keys.
			if (!subElementTypeFilters.ContainsKey(subElementType))
				subElementTypeFilters.Add(subElementType, filterTypeName);
			else
			{
				subElementTypeFilters[subElementType] = filterTypeName;
			}
		}

		/// <summary>
		/// Use this method to register a new Behavior type filter. 
		/// </summary>
		/// <param name="behaviorTypeName">The Behavior type for which you should register the filter.</param>
		/// <param name="filterTypeName">The name of the filter class to register (including namespace). The filter class should implement <see cref="IEntitySearchFilter"/>.</param>
		public static void RegisterBehaviorFilter(string behaviorTypeName, string filterTypeName)
		{
			// The same add-or-replace rule applies here: registering a key that the static
			// constructor already added overrides that built-in filter for every later lookup.
			if (!behaviorFilters.ContainsKey(behaviorTypeName))
				behaviorFilters.Add(behaviorTypeName, filterTypeName);
			else
			{
				behaviorFilters[behaviorTypeName] = filterTypeName;
			}
		}

		#region Getting filters

		/// <summary>
		/// Throws for any ElementType not added in the static constructor, after logging the same
		/// message.
		/// </summary>
		internal static string GetElementTypeFilterName(ElementType elementType)
		{
			if (!elementTypeFilters.ContainsKey(elementType))
			{
				log.LogError(typeof(EntitySearchFiltersRegistry), "There is no filter for ElementType: " + elementType.ToString());
				throw new Exception("There is no filter for ElementType: " + elementType.ToString());
			}

			return elementTypeFilters[elementType];
		}

		/// <summary>
		/// The strict counterpart of GetElementBehaviorFilterName: an unregistered behavior type is
		/// logged and throws instead of falling back.
		/// </summary>
		internal static string GetBehaviorFilterName(string behaviorTypeFullName)
		{
			if (!behaviorFilters.ContainsKey(behaviorTypeFullName))
			{
				log.LogError(typeof(EntitySearchFiltersRegistry), "There is no filter for behavior type: " + behaviorTypeFullName);
				throw new Exception("There is no filter for behavior type: " + behaviorTypeFullName);
			}

			return behaviorFilters[behaviorTypeFullName];
		}

		/// <summary>
		/// This method will always some Element Behavior Name for some behavior type. If the behavior type was not found,
		/// it tries another filter in case the actual behavior type is based on the general framework type.
		/// </summary>
		/// <param name="behaviorTypeFullName"></param>
		/// <returns></returns>
		internal static string GetElementBehaviorFilterName(string behaviorTypeFullName)
		{
			// A registered behavior resolves to its filter; for example
			// "TorveNor.Design.Flow.ReplaceStringFlowBehavior" gives the full name of
			// ReplaceStringFlowBehaviorFilter. Any other name, for example "My.CustomBehavior",
			// gives
			// "TorveNor.ServiceLayer.Services.SearchFilters.BaseElementBehaviorFilter|My.CustomBehavior",
			// which EntityFilterNaming can split back into base and argument. An unregistered name
			// therefore never causes an exception here.
			if (behaviorFilters.ContainsKey(behaviorTypeFullName))
			{
				return behaviorFilters[behaviorTypeFullName];
			}

			//Since the filter doesn't contain an item for this behavior type, according to the program logic that means that
			//the behavior type is defined by the user, so we should use the general filter for the behavior.
			return EntityFilterNaming.ConcatArgument("TorveNor.ServiceLayer.Services.SearchFilters.BaseElementBehaviorFilter", behaviorTypeFullName);
		}

		internal static string GetSubElementTypeFilterName(string subElementType, bool includeEmptySubElementType = false)
		{
			// When includeEmptySubElementType is set, the key gets the "|empty" suffix. "Text"
			// becomes "Text|empty" and resolves to TextOrEmptySubElementTypeFilter. "Cell" becomes
			// "Cell|empty", which is not registered and throws unless RegisterSubElementTypeFilter
			// has added it.
			string subElementTypeName = (includeEmptySubElementType) ? subElementType + "|empty" : subElementType;
			if (!subElementTypeFilters.ContainsKey(subElementTypeName))
			{
				// The log message names the sub-element and the flag separately, while the
				// exception text uses the composed key.
				log.Error("There is no filter for SubElementType: " + subElementType + (includeEmptySubElementType ? " (including empty)" : string.Empty));
				throw new Exception("There is no filter for SubElementType: " + subElementTypeName);
			}

			return subElementTypeFilters[subElementTypeName];
		}

        /// <summary>
        /// The output lists the element type filters first, in input order, then the sub-element
        /// filter, then the behavior filter. For example, {Flow, Rule} with subElementType "Text"
        /// gives three names: the full names of FlowElementTypeFilter, RuleElementTypeFilter and
        /// TextSubElementTypeFilter. A repeated element type gives a repeated name.
        /// </summary>
        public static string[] BuildElementRegistrationFilters(ElementType[] elementTypes, string subElementType = null, bool includeEmptySubElementType = false, string behaviorTypeName = null)
        {
            List<string> filters = new List<string>();
            if (!elementTypes.IsEmpty())
            {
                foreach (ElementType elementType in elementTypes)
                {
                    // An unregistered element type throws here, so the whole call fails and no
                    // partial array is returned.
                    filters.Add(GetElementTypeFilterName(elementType));
                }
            }

            // A null or empty subElementType adds nothing, and includeEmptySubElementType then has
            // no effect.
            if (!string.IsNullOrEmpty(subElementType))
            {
                filters.Add(GetSubElementTypeFilterName(subElementType, includeEmptySubElementType));
            }

            // An unregistered behavior name does not fail here; it produces the composite base
            // filter name instead.
            if (!string.IsNullOrEmpty(behaviorTypeName))
            {
                filters.Add(GetElementBehaviorFilterName(behaviorTypeName));
            }

            // The array is empty when no element types, sub-element or behavior name contribute a
            // filter.
            return filters.ToArray();
        }

        #endregion
    }
}
