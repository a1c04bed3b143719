/*
 * Builds report filters for GUID columns on top of the text filter, so the same operators, picker
 * settings and query-string handling apply. Apply turns the operator and typed value into a SQL
 * condition, and for Equals or DoesNotEqual it first checks that the value parses as a GUID.
 * IncludeRow tests rows already in memory using case-sensitive ordinal comparison, and it records
 * each value it sees. AllResult fills the picker list from distinct column values, a specified
 * list or a flow's output. If the database query fails, it falls back to the values IncludeRow has
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    [Writable]
    public class GuidFieldFilter : TextFieldFilter
    {
        /// <summary>
        /// Logger used only by AllResult to warn when loading picker values from the database or a
        /// flow fails.
        /// </summary>
        private static Log log = new Log("GuidFieldFilter");

        /// <summary>
        /// Distinct non-null values seen by this class's IncludeRow, in first-seen order; AllResult
        /// uses them as the picker list when the distinct-value query throws. It is separate from
        /// the private list of the same name in TextFieldFilter.
        /// </summary>
        List<string> distinctList = new List<string>();

        #region Constructor

        public GuidFieldFilter(ReportFieldData field, StringMatchType oper) :
            base(field, oper)
        {
        }

        public GuidFieldFilter()
        {
        }

        #endregion

        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            // validValues is false only when Contains or Equals has an empty value. isGuid stays
            // true for every operator except Equals and DoesNotEqual, so other operators never
            // skip the condition for parse reasons.
            var validValues = true;
            var nullGuidFilter = false;
            var defaultFilter = false;
            var isGuid = true;
                if (Operator == StringMatchType.Equals || Operator == StringMatchType.DoesNotEqual)
                {
                Guid temp;
                isGuid = Guid.TryParse(Value, out temp);
                }
            // Example: Equals with Value "" and NoFilterValueAllowsAllData false gives isGuid
            // false, validValues false and defaultFilter true, so an IS NULL condition is added.
            // Equals with "abc" fails the parse and adds nothing at all.
            if (Operator == StringMatchType.Contains || Operator == StringMatchType.Equals)
            {
                validValues = !string.IsNullOrEmpty(Value);
                defaultFilter = string.IsNullOrEmpty(Value) && !this.NoFilterValueAllowsAllData;
                // For Equals the empty-value fallback also requires a failed parse, and an empty
                // string never parses, so this only matters for Contains, where the parse never
                // ran.
                if (Operator != StringMatchType.Contains)
                {
                    defaultFilter = defaultFilter && !isGuid;
                }
            }                        
            // The typed value is passed through with the base class's FieldOperator mapping. For
            // DoesNotEqual with a non-GUID value, both branches are skipped and the query is left
            // unfiltered.
            if (validValues && isGuid)
            {
                whereSet.WhereConditions.Add(new FieldWhereCondition(GetPrefixedFieldName(statement), base.FieldOperator, Value) { FieldConverter = GetFieldConverter() });
            }
            else
            {
                if (defaultFilter)
                {
                    whereSet.WhereConditions.Add(new FieldWhereCondition(GetPrefixedFieldName(statement), QueryMatchType.IsNull, null) { FieldConverter = GetFieldConverter() });
                }
            }
        }


        #region Filter Methods

        /// <summary>
        /// Yields the same ten string operators as TextFieldFilter in a different order. The two
        /// TextsFieldFilter entries are left out, and nothing GUID-specific is added.
        /// </summary>
        public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new GuidFieldFilter(data, StringMatchType.Equals);
            yield return new GuidFieldFilter(data, StringMatchType.Contains);
            yield return new GuidFieldFilter(data, StringMatchType.EndsWith);
            yield return new GuidFieldFilter(data, StringMatchType.IsNotEmpty);
            yield return new GuidFieldFilter(data, StringMatchType.IsEmpty);
            yield return new GuidFieldFilter(data, StringMatchType.StartsWith);
            yield return new GuidFieldFilter(data, StringMatchType.DoesNotEqual);            
            yield return new GuidFieldFilter(data, StringMatchType.DoesNotContain);
            yield return new GuidFieldFilter(data, StringMatchType.DoesNotEndWith);
            yield return new GuidFieldFilter(data, StringMatchType.DoesNotStartWith);
        }

        /// <summary>
        /// Same flow as TextFieldFilter.IncludeRow, but comparisons here are case-sensitive and
        /// ordinal. A GUID's lower-case string form will therefore not match a typed upper-case
        /// value. A missing column or a null cell is treated as a null value.
        /// </summary>
        public bool IncludeRow(DataRow row)
        {
            string value = null;
            if (this.Field != null && row.Table.Columns.Contains(this.Field.Name))
            {
                value = row.IsNull(this.Field.Name) ? null : row[this.Field.Name].ToString();
            }
            if (value != null && !distinctList.Contains(value))
            {
                distinctList.Add(value);
            }
            switch (this.Operator)
            {
                case StringMatchType.IsNotEmpty:
                    return !string.IsNullOrEmpty(value);
                case StringMatchType.IsEmpty:
                    return string.IsNullOrEmpty(value);
            }

            
            
            // An empty filter value skips every string test and returns the
            // NoFilterValueAllowsAllData setting instead. IsEmpty and IsNotEmpty have already
            // returned above.
            if (!string.IsNullOrEmpty(this.Value))
            {
                switch (this.Operator)
                {
                    case StringMatchType.Contains:
                        return this.Value == null || value != null && value.Contains(this.Value);
                    case StringMatchType.DoesNotEqual:
                        return value != null && value != this.Value;
                    case StringMatchType.EndsWith:
                        return value != null && value.EndsWith(this.Value);
                    case StringMatchType.Equals:
                        return value != null && value == this.Value;
                    case StringMatchType.StartsWith:
                        return value != null && value.StartsWith(this.Value);
                    case StringMatchType.DoesNotContain:
                        return value != null && !value.Contains(this.Value);
                    case StringMatchType.DoesNotEndWith:
                        return value != null && !value.EndsWith(this.Value);
                    case StringMatchType.DoesNotStartWith:
                        return value != null && !value.StartsWith(this.Value);
                    default:
                        return false;                        
                }
            }
            return this.NoFilterValueAllowsAllData;
        }
        #endregion

        #region Filter

        /// <summary>
        /// Picker values as GUID strings, cached in the inherited allResult field until a setter in
        /// TextFieldFilter clears it. An empty result is cached as well, because ToArray never
        /// returns null.
        /// </summary>
        [PropertyHidden(true)]
        public string[] AllResult
        {
            get
            {
                if (allResult != null) return allResult;

                List<string> values = new List<string>();

                if (ShowPicker == ShowPicker.DistinctList)
                {
                    string realDBFieldName = GetRealFieldName();
                    if (string.IsNullOrEmpty(realDBFieldName))
                    {
                        realDBFieldName = this.Field.Name;
                    }

                    // Reduces the report's statement to one selected column on the table that owns
                    // the field. Unlike the text version, the report's WHERE conditions are kept
                    // and no deleted-row filter is added.
                    var stmt = this.Report.GetSqlStatement();
                    if (stmt.PrimaryTable != null)
                    {
                        stmt.PrimaryTable.AllFields = false;
                        stmt.PrimaryTable.Fields.Clear();
                        if (Field.TableName == stmt.PrimaryTable.TableName)
                        {
                            stmt.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition(this.Field.Name, this.Field.ExpressionValue));
                        }
                    }
                    foreach (var j in stmt.JoinList)
                    {
                        j.ToJoinTableSource.Fields.Clear();
                        j.ToJoinTableSource.AllFields = false;
                        if (Field.TableName == j.ToJoinTableSource.TableName)
                        {
                            j.ToJoinTableSource.Fields.Add(new CompositeSelectStatement.FieldDefinition(this.Field.Name));
                        }
                    }

                    stmt.Distinct = true;
                    var database = ReportHelper.GetDatabaseServerForReport(this.Report);
                    var trans = database.StartTransaction(IsolationLevel.Chaos, "TextFilter");
                    try
                    {
                        var filterData = stmt.FillResult(trans.ReadConnection, this.Report.DatabaseDriver.Driver);
                        // Reads the column as nullable Guid and drops nulls. If the query returned
                        // the column under a different name than realDBFieldName, Field<Guid?>
                        // throws, and the catch below falls back to distinctList.
                        Guid[] filterTypes = filterData.Tables[0]
                            .AsEnumerable()
                            .Select(row => row.Field<Guid?>(realDBFieldName))
                            .Where(g => g.HasValue)
                            .Select(g => g.Value)
                            .ToArray();
                        if (filterTypes != null && filterTypes.Count() > 0)
                        {
                            values.AddRange(filterTypes.Select(f => f.ToString()));
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn(e, $"Error getting value of field.");
                        values.AddRange(distinctList);
                    }
                    finally
                    {
                        // Commit runs whether or not the read succeeded, closing the transaction
                        // opened above.
                        database.Commit("TextFilter");
                    }
                }
                else if ((ShowPicker == ShowPicker.SpecifiedList) && (this.SpecifiedList != null))
                {
                    values.AddRange(this.SpecifiedList);
                }
                else if ((ShowPicker == ShowPicker.FromFlow) && (!string.IsNullOrEmpty(FlowId)))
                {
                    try
                    {
                        FlowCompletedInstruction result = FlowEngine.StartSyncFlow(this.FlowId, new TorveNor.ServiceLayer.Services.ContextData.DataPair[0]);
                        if (result.ResultData.Length > 0)
                        {
                            foreach (var resultData in result.ResultData)
                            {
                                // Each flow output value is cast to a sequence of Guid; any other
                                // output type throws here and is logged by the catch. A null
                                // output is skipped.
                                var value = (IEnumerable<Guid>)resultData.OutputValue;
                                if (value != null)
                                    values.AddRange(value.Select(t => t.ToString()));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex, $"Error getting from flow");
                    }
                }

                allResult = values.ToArray();
                return allResult;
            }
        }

        #endregion

    }
}
