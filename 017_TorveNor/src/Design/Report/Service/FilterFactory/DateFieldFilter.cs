/*
 * Report filter that restricts a date field by comparing it with a single date, or by checking
 * whether the field is empty. CreateFilters yields one instance per supported operator for a
 * field. A chosen instance either adds a condition to the SQL where set through Apply, or tests
 * rows already loaded in memory through IncludeRow. Both paths compare against Value, which starts
 * at today's date with no time part and returns to it on reset. The empty checks, and reports
 * without a database driver, are passed to the base class instead of being handled here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;


using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class DateFieldFilter : GenericFieldFilter<Date, DateTimeMatchType>, ICustomFilter, IReportFilter
    {
        public DateFieldFilter() : base()
        {
            // Both constructors seed Value with midnight of the current day, so a new filter
            // compares against today until someone edits it.
            Value = new Date(DateUtilities.Now().Date);
        }

        public DateFieldFilter(ReportFieldData field, DateTimeMatchType oper) : base(field, oper)
        {
            Value = new Date(DateUtilities.Now().Date);
        }

        protected override bool IsValueVisible
        {
            // The empty and non-empty tests compare nothing, so the date editor is hidden for
            // those two operators and shown for the other six.
            get { return Operator != DateTimeMatchType.IsNotEmpty && Operator != DateTimeMatchType.IsEmpty; }
        }

        public override bool FilterEquals(IReportFilter f)
        {
            // Two filters are equal only if the base comparison holds, the other filter has the
            // same generic date shape, and both use the same operator; for example, GreaterThan
            // and GreaterThanOrEqualTo on one field are different filters.
            return base.FilterEquals(f) && f is GenericFieldFilter<Date, DateTimeMatchType> &&
                (f as GenericFieldFilter<Date, DateTimeMatchType>).Operator == this.Operator;
        }

        /// <summary>
        /// The override only forwards to the base property, so that the date editor, the writable
        /// marker and the Settings classification attach to Value on this class.
        /// </summary>
        [DateEditor]
        [WritableValue]
        [PropertyClassification(new string[] { "Settings" })]
        public override Date Value
        {
            get => base.Value;
            set => base.Value = value;
        }

        public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            // Eight filters are produced, one per operator, all bound to the same field and each
            // starting with today's date as its value.
            yield return new DateFieldFilter(data, DateTimeMatchType.GreaterThan);
            yield return new DateFieldFilter(data, DateTimeMatchType.GreaterThanOrEqualTo);
            yield return new DateFieldFilter(data, DateTimeMatchType.LessThan);
            yield return new DateFieldFilter(data, DateTimeMatchType.LessThanOrEqualTo);
            yield return new DateFieldFilter(data, DateTimeMatchType.IsNotEmpty);
            yield return new DateFieldFilter(data, DateTimeMatchType.IsEmpty);
            yield return new DateFieldFilter(data, DateTimeMatchType.DoesNotEqual);
            yield return new DateFieldFilter(data, DateTimeMatchType.Equals);
        }

        public virtual bool Applies(ReportDefinition definition)
        {
            // The filter applies only while its field is among the fields the report definition
            // currently offers; a null field list counts as not applicable.
            ReportFieldData[] fields = definition.GetAvailableFields(true);
            return fields != null && fields.Contains(Field);
        }

        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            //it is possible to have a date filter set to IsEmpty/IsNotEmpty
            //in this case, the date trans doesn't matter because we're just checking for NULL or NOT NULL anyway
            if (Operator == DateTimeMatchType.IsNotEmpty || Operator == DateTimeMatchType.IsEmpty || this.Report.DatabaseDriver == null)
            {
                // The method returns right after the base call so that no second condition is
                // added for the same filter.
                base.Apply(statement, whereSet);
                return;
            }
            else
            {
                //get the full qualified field name
                string name = GetPrefixedFieldName(statement);

                //add the condition to the where set.
                if (this.Value != null)
                {
                    // When Value is null, no condition is added and the query is not restricted by
                    // this field. Otherwise each operator maps to the query match type of the same
                    // name, compared with the stored date.
                    switch (Operator)
                    {
                        case DateTimeMatchType.Equals:
                            whereSet.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.Equals, this.Value.Value));
                            break;
                        case DateTimeMatchType.DoesNotEqual:
                            whereSet.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.DoesNotEqual, this.Value.Value));
                            break;
                        case DateTimeMatchType.GreaterThan:
                            whereSet.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.GreaterThan, this.Value.Value));
                            break;
                        case DateTimeMatchType.GreaterThanOrEqualTo:
                            //apply the filter (date greater than or equal to the value)
                            whereSet.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.GreaterThanOrEqualTo, this.Value.Value));
                            break;
                        case DateTimeMatchType.LessThan:
                            whereSet.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.LessThan, this.Value.Value));
                            break;
                        case DateTimeMatchType.LessThanOrEqualTo:
                            //apply the filter (date less than or equal to the value)
                            whereSet.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.LessThanOrEqualTo, this.Value.Value));
                            break;
                    }
                }
            }
        }

        public bool IncludeRow(DataRow row)
        {
            // A null cell becomes a null reference, so the empty checks and the null guard below
            // see one form of missing value.
            object fieldValue = row.IsNull(Field.Name) ? null : row[Field.Name];
            if (Operator == DateTimeMatchType.IsEmpty)
            {
                return fieldValue == null || fieldValue == DBNull.Value || fieldValue.ToString() == string.Empty;
            }
            else if (Operator == DateTimeMatchType.IsNotEmpty) 
            {
                return fieldValue != null && fieldValue != DBNull.Value && fieldValue.ToString() != string.Empty;
            
            }
            else
            {
                // For the six comparison operators a missing value never matches, even with
                // DoesNotEqual: a null date with DoesNotEqual returns false.
                if (fieldValue == null)
                {
                    return false;
                }
                // The cell is cast straight to DateTime and compared with Value including its time
                // part, so when Value holds midnight, a cell at 10:00 on that same day fails
                // Equals and passes GreaterThan.
                DateTime fieldDate = (DateTime)fieldValue;
                switch (Operator)
                {
                    case DateTimeMatchType.GreaterThan:
                        return fieldDate > Value.Value;
                    case DateTimeMatchType.GreaterThanOrEqualTo:
                        return fieldDate >= Value.Value;
                    case DateTimeMatchType.LessThan:
                        return fieldDate < Value.Value;
                    case DateTimeMatchType.LessThanOrEqualTo:
                        return fieldDate <= Value.Value;
                    case DateTimeMatchType.Equals:
                        return fieldDate == Value.Value;
                    case DateTimeMatchType.DoesNotEqual:
                        return fieldDate != Value.Value;
                    default:
                        return false;
                }
            }
        }

        public override void ResetToDefault()
        {
            // Only Value is reset here, back to today at midnight; Field and Operator keep their
            // current settings.
            Value = new Date(DateUtilities.Now().Date);
        }
    }
}
