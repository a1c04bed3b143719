/*
 * Element registration filters that select by element type flags, plus one that drops system
 * folders. BaseElementTypeFilter holds a list of ElementType values and checks it two ways.
 * IsAvailableInResults tests a loaded registration's ElementAttribute for every type, and
 * GetConditions turns each type into an equals-true test on that type's column of the primary
 * table, joined in an AndWhereSet when there are several. Most subclasses only fix the list. The
 * two report filters add checks on matrix, sub-total or grouping flags to both sides, and
 * ExcludeSystemFolderFilter acts in memory only.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class BaseElementTypeFilter : BaseEntitySearchIterationFilter
    {
        /// <summary>
        /// The public setter on ElementTypes lets the type list be replaced after construction;
        /// both checks read the current list each time they run.
        /// </summary>
        private ElementType[] elementTypes;

        public ElementType[] ElementTypes
        {
            get { return elementTypes; }
            set { elementTypes = value; }
        }

        public BaseElementTypeFilter(params ElementType[] elementTypes)
        {
            this.elementTypes = elementTypes;
        }

        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            // Entities that are not element registrations never pass this check.
            if (!(entity is ElementRegistration element))
            {
                return false;
            }

            // Every listed type must be present in ElementAttribute, and an empty list lets any
            // ElementRegistration through. Example: a list of Flow and Sync needs both flags.
            foreach (ElementType elementType in ElementTypes)
            {
                if (!element.ElementAttribute.Contains(elementType))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each element type maps to its own column, named by ElementRegistration.GetFieldTypeName,
        /// and the condition requires that column to be true.
        /// </summary>
        private FieldWhereCondition GetElementTypeCondition(CompositeSelectStatement statement, ElementType type)
        {
            string fieldName = ElementRegistration.GetFieldTypeName(type);
            // The primary table alias is prefixed so the column points at the registration table
            // in the statement; alias "er" gives "er." followed by that column name.
            fieldName = string.Format("{0}.{1}", statement.PrimaryTable.AliasName, fieldName);
            return new FieldWhereCondition(fieldName, QueryMatchType.Equals, true);
        }

        public override WhereCondition[] GetConditions(CompositeSelectStatement statement)
        {
            // No types means no SQL conditions, in line with the in-memory check letting every
            // registration through.
            if (ArrayUtilities.IsEmpty(ElementTypes))
            {
                return new WhereCondition[0];
            }

            // A single type returns its bare condition without a wrapping set.
            if (ElementTypes.Length == 1)
            {
                return new WhereCondition[] { GetElementTypeCondition(statement, ElementTypes[0]) };
            }

            // Several types go into one AndWhereSet, matching the in-memory rule that all flags be
            // set; Flow and Sync give one set of two equality tests.
            AndWhereSet andSet = new AndWhereSet();
            foreach (ElementType type in ElementTypes)
            {
                FieldWhereCondition condition = GetElementTypeCondition(statement, type);
                andSet.WhereConditions.Add(condition);
            }
            return new WhereCondition[] { andSet };
        }
    }

    /// <summary>
    /// The subclasses below only fix the type list. SyncElementTypeFilter passes one value through
    /// params and the later ones pass an explicit array, which is the same call.
    /// </summary>
    public class SyncElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public SyncElementTypeFilter() : base(ElementType.Sync) { }
    }

    public class FlowElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public FlowElementTypeFilter() : base(ElementType.Flow) { }
    }

   public class DiagramTileElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public DiagramTileElementTypeFilter() : base(new[] { ElementType.DiagramTile }) { }
    }

    public class FlowStepElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public FlowStepElementTypeFilter() : base(new[] { ElementType.FlowElement }) { }
    }

    public class RuleElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public RuleElementTypeFilter() : base(new[] { ElementType.Rule }) { }
    }

    public class MatrixRuleElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public MatrixRuleElementTypeFilter() : base(new[] { ElementType.MatrixRule }) { }
    }

    public class ReportElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public ReportElementTypeFilter() : base(new[] { ElementType.Report }) { }
    }

    public class TextMergeElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public TextMergeElementTypeFilter() : base(new[] { ElementType.TextMerge }) { }
    }

    public class PageElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public PageElementTypeFilter() : base(new[] { ElementType.Page }) { }
    }

    /// <summary>
    /// PageElementFiler and the other *ElementFilter classes in this file do not declare
    /// IEntitySearchFilter, unlike the *TypeFilter ones.
    /// </summary>
    public class PageElementFiler : BaseElementTypeFilter
    {
        public PageElementFiler() : base(new[] { ElementType.PageElement }) { }
    }

    public class TemplateElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public TemplateElementTypeFilter() : base(new[] { ElementType.Template }) { }
    }

    public class FormElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public FormElementTypeFilter() : base(new[] { ElementType.Form }) { }
    }

    public class FormElementFilter : BaseElementTypeFilter
    {
        public FormElementFilter() : base(new[] { ElementType.FormElement }) { }
    }

    public class FormBackgroundElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public FormBackgroundElementTypeFilter() : base(new[] { ElementType.FormBackground }) { }
    }

    public class FormBackgroundElementFilter : BaseElementTypeFilter
    {
        public FormBackgroundElementFilter() : base(new[] { ElementType.FormBackgroundElement }) { }
    }

    public class EndFormElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public EndFormElementTypeFilter() : base(new[] { ElementType.EndForm }) { }
    }

    public class EndFormElementFilter : BaseElementTypeFilter
    {
        public EndFormElementFilter() : base(new[] { ElementType.EndFormElement }) { }
    }

    /// <summary>
    /// CompositeFormElementFilter selects SimpleFormElement, and CompositeFormElementTypeFilter
    /// below selects SimpleForm.
    /// </summary>
    public class CompositeFormElementFilter : BaseElementTypeFilter
    {
        public CompositeFormElementFilter() : base(new[] { ElementType.SimpleFormElement }) { }
    }

    public class CompositeFormElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public CompositeFormElementTypeFilter() : base(new[] { ElementType.SimpleForm }) { }
    }

    public class SimpleFormRepeaterElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public SimpleFormRepeaterElementTypeFilter() : base(new[] { ElementType.SimpleFormRepeater }) { }
    }

    public class UserControlElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public UserControlElementTypeFilter() : base(new[] { ElementType.UserControl }) { }
    }

    public class UserControlRepeaterElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public UserControlRepeaterElementTypeFilter() : base(new[] { ElementType.UserControlRepeater }) { }
    }

    public class AgentFlowElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public AgentFlowElementTypeFilter() : base(new[] { ElementType.AgentFlow }) { }
    }

    public class RuleChainElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public RuleChainElementTypeFilter() : base(new[] { ElementType.RuleChain }) { }
    }

    public class TruthTableElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public TruthTableElementTypeFilter() : base(new[] { ElementType.TruthTable }) { }
    }

    public class RuleTableElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public RuleTableElementTypeFilter() : base(new[] { ElementType.RuleTable }) { }
    }

    /// <summary>
    /// Accepts only Report registrations that also have a matrix definition.
    /// </summary>
    public class ReportWithMatrixElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public ReportWithMatrixElementTypeFilter() : base(new[] { ElementType.Report }) { }

        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            // The base check already rejects non-registrations, so the type test after it only
            // serves to bind element.
            if (!base.IsAvailableInResults(entity))
            {
                return false;
            }

            if (!(entity is ElementRegistration element))
            {
                return false;
            }
            return element.HasMatrixDefinition;
        }

        public override WhereCondition[] GetConditions(CompositeSelectStatement statement)
        {
            // Starts from the base Report condition and appends has_matrix_definition = true,
            // mirroring the two in-memory checks. How the array entries combine is up to the
            // caller that adds them to the statement.
            List<WhereCondition> conditions = new List<WhereCondition>(base.GetConditions(statement));

            string hasMatrixDefinition = string.Format("{0}.has_matrix_definition", statement.PrimaryTable.AliasName);
            conditions.Add(new FieldWhereCondition(hasMatrixDefinition, QueryMatchType.Equals, true));
            return conditions.ToArray();
        }
    }

    public class ReportWithSubTotalsOrGroupingFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        public ReportWithSubTotalsOrGroupingFilter() : base(new[] { ElementType.Report }) { }

        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            if (!base.IsAvailableInResults(entity))
            {
                return false;
            }

            if (!(entity is ElementRegistration element))
            {
                return false;
            }
            // Either flag is enough; a report with grouping but no sub-totals passes.
            return element.HasSubTotals || element.HasGrouping;
        }

        public override WhereCondition[] GetConditions(CompositeSelectStatement statement)
        {
            List<WhereCondition> conditions = new List<WhereCondition>(base.GetConditions(statement));

            string hasSubTotalFieldName = string.Format("{0}.has_sub_totals", statement.PrimaryTable.AliasName);
            string hasGroupingFieldName = string.Format("{0}.has_grouping", statement.PrimaryTable.AliasName);
            // An OrWhereSet expresses that || in SQL and adds a single entry next to the Report
            // type condition.
            conditions.Add(new OrWhereSet(
                new FieldWhereCondition(hasSubTotalFieldName, QueryMatchType.Equals, true),
                new FieldWhereCondition(hasGroupingFieldName, QueryMatchType.Equals, true)));

            return conditions.ToArray();
        }
    }

    public class SyncFlowElementTypeFilter : BaseElementTypeFilter, IEntitySearchFilter
    {
        /// <summary>
        /// Needs both Flow and Sync, so the SQL side becomes one AndWhereSet of two conditions.
        /// </summary>
        public SyncFlowElementTypeFilter() : base(ElementType.Flow, ElementType.Sync) { }
    }

    /// <summary>
    /// GetConditions adds nothing to the query, so excluding system folders rests on
    /// IsAvailableInResults alone.
    /// </summary>
    public class ExcludeSystemFolderFilter : BaseEntitySearchIterationFilter, IEntitySearchFilter
    {
        public override WhereCondition[] GetConditions(CompositeSelectStatement statement)
        {
            return new WhereCondition[0];
        }

        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            // Unlike the type filters, this lets non-registrations pass, as there is no folder
            // path to test.
            if (!(entity is ElementRegistration element))
            {
                return true;
            }
            // A case-insensitive prefix test that includes the slash: "system/Reports" is
            // excluded, while "Systems/Reports" and a bare "System" are kept.
            return !element.FolderFullPath.StartsWith("System/", StringComparison.OrdinalIgnoreCase);
        }
    }
}
