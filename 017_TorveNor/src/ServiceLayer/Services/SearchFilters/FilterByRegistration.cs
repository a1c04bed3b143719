using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Filter by sub-element type.  
    /// 
    /// Be aware that "SubElementType" won't be filled for most entities. Sometimes, the sub-element 
    /// has been stored in "behavior type".   You should use this as part of other more targeted 
    /// search filters (e.g. report element type, print element type)
    /// </summary>
    public class BaseSubElementTypeFilter : IEntitySearchOnServerFilter, IEntitySearchFilter
    {
        public string SubElementType { get; set; }
        public bool IncludeEmptySubElementType { get; set; }

        public BaseSubElementTypeFilter(string subElementType, bool includeEmptySubElementType = false)
        {
            this.SubElementType = subElementType;
            this.IncludeEmptySubElementType = includeEmptySubElementType;
        }

        public bool IsAvailableInResults(AbstractEntity entity)
        {
            ElementRegistration reg = entity as ElementRegistration;
            if (reg == null)
            {
                return false;
            }

            // The empty case here uses IsNullOrEmpty, so a whitespace-only value falls through to
            // the checks below.
            if (IncludeEmptySubElementType && string.IsNullOrEmpty(reg.SubElementType))
            {
                return true;
            }
            // Without the inclusion flag, a blank stored value matches only when the filter's own
            // type is also blank; otherwise the match is an exact, case-sensitive equality.
            return string.IsNullOrWhiteSpace(reg.SubElementType) 
                   && string.IsNullOrWhiteSpace(this.SubElementType) 
                   || reg.SubElementType == SubElementType;
        }

        /// <summary>
        /// The database condition has to agree with IsAvailableInResults; the empty case here adds
        /// IS NULL and equality with an empty string, matching the in-memory check.
        /// </summary>
        public void Apply(CompositeSelectStatement statement)
        {
            string field =  statement.PrimaryTable.AliasName + ".sub_element_type";            
            WhereCondition eqCondition = new FieldWhereCondition(field, QueryMatchType.Equals, SubElementType);
            if (IncludeEmptySubElementType)
            {
                // Equality alone would drop rows whose column is NULL, so the null test is joined
                // to it with OR.
                WhereCondition isNull = new FieldWhereCondition(field, QueryMatchType.IsNull, null);                
                WhereCondition isEmpty = new FieldWhereCondition(field, QueryMatchType.Equals, string.Empty);
                statement.WhereConditions.WhereConditions.Add(new OrWhereSet(eqCondition, new OrWhereSet(isNull, isEmpty)));
            }
            else
            {
                statement.WhereConditions.WhereConditions.Add(eqCondition);
            }
        }

        public virtual bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            return true;
        }
    }

    public class TextSubElementTypeFilter : BaseSubElementTypeFilter, IEntitySearchFilter
    {
        public TextSubElementTypeFilter() : base("Text", false)
        {

        }
    }
    /// <summary>
    /// Matches "Text" or a registration with no sub-element type, for the many entities where this
    /// field is not filled.
    /// </summary>
    public class TextOrEmptySubElementTypeFilter : BaseSubElementTypeFilter, IEntitySearchFilter
    {
        public TextOrEmptySubElementTypeFilter() : base("Text", true)
        {

        }
    }


    /// <summary>
    /// Filter for sub-element type cell
    /// </summary>
    public class CellSubElementTypeFilter : BaseSubElementTypeFilter, IEntitySearchFilter
    {
        public CellSubElementTypeFilter() : base("Cell", false)
        {

        }
    }

    /// <summary>
    /// Filter for print element registrations of type print page template.
    /// </summary>
    public class PrintPageTemplateSubElementTypeFilter : BaseSubElementTypeFilter, IEntitySearchFilter
    {
        public PrintPageTemplateSubElementTypeFilter() : base("PrintPageTemplate", false)
        {

        }
    }

    /// <summary>
    /// Filter for report elements of type report page.
    /// </summary>
    public class ReportPageSubElementTypeFilter : BaseSubElementTypeFilter, IEntitySearchFilter
    {
        public ReportPageSubElementTypeFilter() : base("ReportPage", false)
        {

        }
    }

}
