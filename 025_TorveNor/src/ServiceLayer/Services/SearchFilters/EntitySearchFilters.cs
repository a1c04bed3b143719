/*
 * Declares the search filter types and a helper for composite filter names. Each filter class
 * implements IEntitySearchFilter and declares no members here, and EntitySearchFiltersRegistry
 * refers to them only by their full type names. EntityFilterNaming puts an optional argument into
 * a filter name after a '|' separator and splits it back out. The registry uses this to build
 * names such as a base behavior filter followed by a behavior type.
 */
using TorveNor.ServiceLayer.Services.Form.Validation;
using TorveNor.ServiceLayer.Services.Rule;
using TorveNor.ServiceLayer.Services.Rule.Behaviors;
using TorveNor.ServiceLayer.Services.Folder.CustomClasses;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
	/// <summary>
	/// A filter name is a base name, optionally followed by '|' and an argument. Only the first '|'
	/// separates the two, so for "a|b|c" the base is "a" and the argument is "b|c".
	/// </summary>
	internal static class EntityFilterNaming
	{
		internal static bool HasArgument(string filterName)
		{
			// Any '|' counts, including a trailing one: "a|" has an argument, and that argument is
			// the empty string.
			return filterName.Contains("|");
		}

		internal static string ConcatArgument(string baseName, string filterArgument)
		{
			// No escaping is done. An argument that itself contains '|' survives splitting,
			// because splitting uses the first separator, but a base name containing '|' would be
			// split at its own '|'.
			return baseName + "|" + filterArgument;
		}

		internal static string GetFilterBase(string filterName)
		{
			if (HasArgument(filterName))
			{
				// Example: "Text|empty" gives "Text", and a name without '|' is returned
				// unchanged.
				return filterName.Substring(0, filterName.IndexOf("|"));
			}

			return filterName;
		}

		internal static string GetFilterArgument(string filterName)
		{
			if (HasArgument(filterName))
			{
				// The start is the index just after the separator and the length is whatever
				// remains. For "Text|empty" the separator is at index 4, so the start is 5 and the
				// length is 10 - 5 = 5, giving "empty".
				return filterName.Substring(filterName.IndexOf("|") + 1, filterName.Length - (filterName.IndexOf("|") + 1));
			}

			// Returns an empty string, not null, when the name has no separator.
			return string.Empty;
		}
	}

#region Simple filters

	/// <summary>
	/// These classes have no members; the registry uses only their full type names, so renaming one
	/// or moving it to another namespace changes the string it registers.
	/// </summary>
	public class SyncElementTypeFilter : IEntitySearchFilter
	{
	}

	public class FlowElementTypeFilter : IEntitySearchFilter
	{
	}

    public class FlowStepElementTypeFilter : IEntitySearchFilter
    {
    }

	public class RuleElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class MatrixRuleElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class ReportElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class TextMergeElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class PageElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class TemplateElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class FormElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class FormBackgroundElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class EndFormElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class UserControlElementTypeFilter : IEntitySearchFilter
	{
	}
	
	public class UserControlRepeaterElementTypeFilter : IEntitySearchFilter
	{
	}

	public class AgentFlowElementTypeFilter : IEntitySearchFilter
    {
    }

    public class TruthTableElementTypeFilter : IEntitySearchFilter
    {
    }

    public class SyncFlowElementTypeFilter : IEntitySearchFilter
    {
    }

    public class ReportWithMatrixElementTypeFilter : IEntitySearchFilter
    {
    }

    public class ReportWithSubTotalsOrGroupingFilter : IEntitySearchFilter
    {
    }

    public class TextSubElementTypeFilter : IEntitySearchFilter
	{
	}

	public class CellSubElementTypeFilter : IEntitySearchFilter
	{
	}

	public class TextOrEmptySubElementTypeFilter : IEntitySearchFilter
	{
	}

	public class PrintPageTemplateSubElementTypeFilter : IEntitySearchFilter
	{
	}

	public class ReportPageSubElementTypeFilter : IEntitySearchFilter
	{
	}

	public class ConverterFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class ReportInlinefieldFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class FormRuleBehaviorFilter : IEntitySearchFilter
	{
	}

	public class EvaluateRuleFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class NotificationFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class SendNotificationFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class ReplaceStringFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class FormAssignmentHandlerFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class ReportOutputFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class ReportSelectedRowFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class ExportedReportFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class ReportFieldActionFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class DataMatchRuleBehaviorFilter : IEntitySearchFilter
	{
	}

	public class CustomEmailParsingFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class CacheFetchFlowBehaviorFilter : IEntitySearchFilter
	{
	}

	public class TransformFlowForListBehaviorFilter : IEntitySearchFilter
	{
	}

	public class UnitTestRuleBehaviorFilter : IEntitySearchFilter
	{
	}

	public class RuleUnitTestRuleBehaviorFilter : IEntitySearchFilter
	{
	}

	public class FlowUnitTestRuleBehaviorFilter : IEntitySearchFilter
	{
	}

	public class MatrixRuleUnitTestRuleBehaviorFilter : IEntitySearchFilter
	{
	}

    public class SyncFlowOrRuleSearchFilter : IEntitySearchFilter
    {
    }

	public class AtLeastOneDataSearchFilter : IEntitySearchFilter
	{
		
	}

    public class AllElementTypesUnionFilter : IEntitySearchFilter
    {

    }

	public class EmailResponseFlowBehaviorFilter : IEntitySearchFilter
	{

	}

	public class ODBCMetadataFlowBehaviorFilter : IEntitySearchFilter
	{

	}

#endregion
}
