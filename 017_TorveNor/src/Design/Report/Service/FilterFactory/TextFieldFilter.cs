/*
 * Provides a string-column report filter that works with both SQL and in-memory data. Apply writes
 * a WHERE condition from the operator and value, and IncludeRow checks DataRow values
 * case-insensitively. The value can be typed, chosen from a picker list or passed in a URL query
 * string. The picker list comes from AllResult, which is built from one of three sources and
 * cached in allResult. ShowPicker, SpecifiedList, FlowId, NoFilterValueAllowsAllData and
 * SelectedValue clear that cache and raise change notifications so bound editors reload it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    [Writable]
    public class TextFieldFilter : GenericFieldFilter<string, StringMatchType>, ICustomFilter, IURLAwareReportFilter, IRefreshFilter
    {

        private static Log log = new Log("Reports");

		#region Constructor
		
#pragma warning disable SA1401 // Fields should be private

        /// <summary>
        /// Controls what an empty filter value means: false restricts the query to empty-string
        /// values, true leaves the data unfiltered.
        /// </summary>
        [WritableValue]
        private bool noFilterValueAllowsAllData = false;

        private ShowPicker showPicker = ShowPicker.No;
        private bool enableOther = false;
        /// <summary>
        /// Cached picker list built by AllResult; null means it must be rebuilt. It is protected so
        /// GuidFieldFilter's AllResult can use the same cache.
        /// </summary>
        protected string[] allResult;
        private string[] specifiedList;
        private string flowId;
        private string selectedValue;
        private string selectEditedValue;
        /// <summary>
        /// Distinct non-null values collected by IncludeRow; AllResult falls back to them when the
        /// distinct-value query throws.
        /// </summary>
        private List<string> distinctList = new List<string>(); 
        public TextFieldFilter(ReportFieldData field, StringMatchType oper) :
			base(field, oper)
		{
		}

        public TextFieldFilter()
        {
            
        }

        /// <summary>
        /// Example: Contains with Value "" and NoFilterValueAllowsAllData false adds field = "".
        /// With the setting true it adds nothing. IsEmpty and IsNotEmpty ignore Value and always go
        /// to the base Apply.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            bool validValues = true;
            bool defaultFilter = string.IsNullOrEmpty(Value) && !this.NoFilterValueAllowsAllData;
            if (Operator != StringMatchType.IsEmpty && Operator != StringMatchType.IsNotEmpty)
            {
                validValues = !string.IsNullOrEmpty(Value);
            }
            if (validValues)
            {
                base.Apply(statement, whereSet);
            }
            else
            {
                if (defaultFilter)
                {
                    whereSet.WhereConditions.Add(new FieldWhereCondition(GetPrefixedFieldName(statement), QueryMatchType.Equals, "") { FieldConverter = GetFieldConverter() });
                }
            }
        }

        protected override bool IsValueVisible
        {
            get
            {
                return Operator != StringMatchType.IsNotEmpty && Operator != StringMatchType.IsEmpty;
            }
        }

        /// <summary>
        /// Two filters match only if the base comparison holds and the other filter is a string
        /// GenericFieldFilter with the same operator. Any other type yields null from the cast, so
        /// the result is false.
        /// </summary>
        public override bool FilterEquals(IReportFilter f)
        {
            return
                base.FilterEquals(f) &&
                (f as GenericFieldFilter<string, StringMatchType>)?.Operator == Operator;
        }


		#endregion

		#region CreateFilters Method

		/// <summary>
		/// Creates a set of TextFieldFilter objects from a given 
		/// ReportFieldData object.
		/// </summary>
		public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
		{
			// Yields ten TextFieldFilter operators, plus two TextsFieldFilter entries for Equals
			// and DoesNotEqual placed in the middle of the sequence.
			yield return new TextFieldFilter(data, StringMatchType.DoesNotEqual);
			yield return new TextFieldFilter(data, StringMatchType.Contains);
			yield return new TextFieldFilter(data, StringMatchType.EndsWith);
			yield return new TextFieldFilter(data, StringMatchType.Equals);
			yield return new TextFieldFilter(data, StringMatchType.IsNotEmpty);
			yield return new TextFieldFilter(data, StringMatchType.IsEmpty);
			yield return new TextFieldFilter(data, StringMatchType.StartsWith);
            
            yield return new TextsFieldFilter(data, StringMatchType.Equals);
            yield return new TextsFieldFilter(data, StringMatchType.DoesNotEqual);
            
            yield return new TextFieldFilter(data, StringMatchType.DoesNotContain);
            yield return new TextFieldFilter(data, StringMatchType.DoesNotEndWith);
            yield return new TextFieldFilter(data, StringMatchType.DoesNotStartWith);
        }

		#endregion

		/// <summary>
		/// True when the report lists this filter's field among its available fields. A null field
		/// list counts as false.
		/// </summary>
		public virtual bool Applies(ReportDefinition definition)
		{
			return definition.GetAvailableFields(true)?.Contains(this.Field) ?? false;
		}

        //Get field value and add it to the list
        public bool IncludeRow(DataRow row)
        {
            // A missing column or a null cell leaves value null, which IsEmpty counts as empty and
            // every comparison below rejects.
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

            // Comparisons ignore case with ordinal rules. For example, StartsWith "al" accepts
            // "Alpha", and DoesNotEqual "ALPHA" rejects "alpha". With an empty filter value, the
            // NoFilterValueAllowsAllData setting decides.
            if (!string.IsNullOrEmpty(this.Value))
            {
                switch (this.Operator)
                {
                    case StringMatchType.Contains:
                        return this.Value == null || value != null && value.IndexOf(this.Value, StringComparison.OrdinalIgnoreCase) != -1;
                    case StringMatchType.DoesNotEqual:
                        return value != null && !value.Equals(this.Value, StringComparison.OrdinalIgnoreCase);
                    case StringMatchType.EndsWith:
                        return value != null && value.EndsWith(this.Value, StringComparison.OrdinalIgnoreCase);
                    case StringMatchType.Equals:
                        return value != null && value.Equals(this.Value, StringComparison.OrdinalIgnoreCase);
                    case StringMatchType.StartsWith:
                        return value != null && value.StartsWith(this.Value, StringComparison.OrdinalIgnoreCase);                    
                    case StringMatchType.DoesNotContain:
                        return value != null && value.IndexOf(Value, StringComparison.OrdinalIgnoreCase) == -1;
                    case StringMatchType.DoesNotEndWith:
                        return value != null && !value.EndsWith(this.Value, StringComparison.OrdinalIgnoreCase);
                    case StringMatchType.DoesNotStartWith:
                        return value != null && !value.StartsWith(this.Value, StringComparison.OrdinalIgnoreCase);
                    default:
                        return false;                        
                }
            }
            return this.NoFilterValueAllowsAllData;
        }

        /// <summary>
        /// Chooses where the picker list comes from. Setting it drops the cached list and the
        /// selected value, so a new source never shows stale entries.
        /// </summary>
        [WritableValue]
        [NoRuntimeEditable]
        [PropertyClassification(new[] { "Settings" }, "Show Picker", 1)]
        [PropertyHiddenByValue("IsValueVisible", true, false)]
        public ShowPicker ShowPicker
        {
            get { return this.showPicker; }
            set {
                this.showPicker = value;
                this.allResult = null;
                this.selectedValue = null;
                this.OnPropertyChanged("ShowPicker");
                this.OnPropertyChanged("ShowValue");
                this.OnPropertyChanged("AllResult");
                OnPropertyChanged("SelectEditedValue");
                OnPropertyChanged("SelectedValue");
            }
        }

        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Enable Other", 3)]
        [PropertyHiddenByValue("ShowPicker", ShowPicker.No, true)]
        [NoRuntimeEditable]
        public bool EnableOther
        {
            get { return this.enableOther; }
            set
            {
                this.enableOther = value;                
                this.OnPropertyChanged("EnableOther");
            }
        }

        /// <summary>
        /// Changing this also drops the cached picker list and notifies editors bound to
        /// SelectedValue.
        /// </summary>
        [PropertyClassification(new[] { "Settings" }, "Show all data when filter value empty", 10)]
        [NoRuntimeEditable]
        public bool NoFilterValueAllowsAllData
        {
            get { return this.noFilterValueAllowsAllData; }
            set
            {
                this.noFilterValueAllowsAllData = value;
                this.allResult = null;                
                this.OnPropertyChanged("NoFilterValueAllowsAllData");
                this.OnPropertyChanged("AllResult");
				this.OnPropertyChanged("SelectedValue");
            }
        }

        /// <summary>
        /// Looks up the column name the report's statement uses for this field. It returns null
        /// when there is no statement, no table definition for the field's table, or no matching
        /// field definition; AllResult then uses Field.Name.
        /// </summary>
        protected string GetRealFieldName()
        {
            CompositeSelectStatement sqlStatement = this.Report.GetSqlStatement();
            if (sqlStatement == null)
            {
                return null;
            }
            CompositeSelectStatement.TableDefinition foundTableDefinition = sqlStatement.GetTableDefinition(this.Field.TableName);
            if (foundTableDefinition == null)
            {
                return null;
            }
            CompositeSelectStatement.FieldDefinition foundFieldDefinition = foundTableDefinition.GetField(this.Field.Name);
            return foundFieldDefinition?.FieldName;
        }

        /// <summary>
        /// Picker values, built once and returned from allResult until a setter clears it.
        /// DistinctList queries the database, SpecifiedList copies the configured array, and
        /// FromFlow runs the flow synchronously. Any other combination, such as SpecifiedList with
        /// a null list, gives an empty array.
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

                    // The report's statement is changed in place: WHERE conditions are removed so
                    // the report's own filters do not shrink the list, and every table's field
                    // list is replaced with at most the one field being filtered.
                    CompositeSelectStatement stmt = this.Report.GetSqlStatement();
                    if (stmt.PrimaryTable != null)
                    {
                        stmt.PrimaryTable.AllFields = false;
                        stmt.WhereConditions.WhereConditions.Clear();
                        foreach (var tableDefinition in stmt.AllTables)
                        {
                            // The deleted column is looked up on the primary table's fields, so
                            // this must run before those fields are cleared below. The same column
                            // name is then checked on every table, using the alias when one is
                            // set.
                            var deletedField = stmt.PrimaryTable.Fields.FirstOrDefault(fd => fd.FieldName.Equals(@"deleted"));
                            // add deleted = false where clause to filter out deleted rows.
                            if (!Report.IncludeDeleted && deletedField != null)
                            {
                                string fieldToCheck = string.IsNullOrEmpty(tableDefinition.AliasName) ? tableDefinition.TableName : tableDefinition.AliasName;
                                // A table's row counts as not deleted when the flag is false or
                                // NULL.
                                stmt.WhereConditions.WhereConditions.Add(new OrWhereSet(new FieldWhereCondition($@"{fieldToCheck}.{deletedField.FieldName}", QueryMatchType.Equals, false), new FieldWhereCondition($@"{fieldToCheck}.{deletedField.FieldName}", QueryMatchType.IsNull, true)));
                            }
                        }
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

                    // Distinct makes the query return each column value once, so the picker has no
                    // repeats except values that differ only by case.
                    stmt.Distinct = true;
                    var database = ReportHelper.GetDatabaseServerForReport(this.Report);
                    var trans = database.StartTransaction(IsolationLevel.Chaos, "TextFilter");
                    try
                    {                        
                        var filterData = stmt.FillResult(trans.ReadConnection, this.Report.DatabaseDriver.Driver);
                        string[] filterTypes = filterData.Tables[0]
                            .AsEnumerable()
                            .Select(row => row.Field<string>(realDBFieldName))
                            .ToArray();

                        // Nulls and empty strings are dropped, but whitespace-only values are
                        // kept.
                        if (filterTypes != null && filterTypes.Count() > 0)
                        {
                            //remove unnecessary null or space fields
                            values.AddRange(filterTypes.Where(f => !string.IsNullOrEmpty(f)));
                        }
                    }
                    catch (Exception e)
                    {
                        // This is logged at Debug level, unlike the flow failure below. The
                        // fallback list only holds values that IncludeRow has already seen.
                        log.Debug(e, $"Error getting value of field.");
                        values.AddRange(distinctList);
                    }
                    finally
                    {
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
                            foreach(var resultData in result.ResultData)
                            {
                                // Each flow output must be a sequence of strings; any other type
                                // throws and is logged by the catch below, leaving the values
                                // gathered so far.
                                var value = (IEnumerable<string>)resultData.OutputValue;
                                if (value != null)
                                    values.AddRange(value);
                            }
                            
                        }                        
                    }
                    catch(Exception ex)
                    {
                        log.Warn(ex, $"Could not fetch from flow");
                    }
                }

                allResult = values.ToArray();
                return allResult;
            }
        }


        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Value", 2)]
        [PropertyHiddenByValue("ShowValue", true, false)]
        public override string Value
        {
            get => base.Value;
            set => base.Value = value;
        }

        /// <summary>
        /// The plain value editor is shown only for operators that take a value and when no picker
        /// is used.
        /// </summary>
        public bool ShowValue
        {
            get
            {
                return this.IsValueVisible && this.ShowPicker == ShowPicker.No;
            }
        }

        /// <summary>
        /// For list pickers, the selection is also set to empty, and that setter copies "" into
        /// Value when EnableOther is off.
        /// </summary>
        public override void ResetToDefault()
        {
            base.ResetToDefault();
            if (ShowPicker == ShowPicker.DistinctList || ShowPicker == ShowPicker.SpecifiedList)
            {
                this.SelectedValue = string.Empty;
            }
        }

        /// <summary>
        /// Replacing the list drops the cached picker values so the next AllResult read copies the
        /// new array.
        /// </summary>
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Specified List", 2)]
        [PropertyHiddenByValue("ShowPicker", ShowPicker.SpecifiedList, false)]
        [NoRuntimeEditable]
        public string[] SpecifiedList
        {
            get { return this.specifiedList; }
            set
            {
                this.specifiedList = value;
                this.allResult = null;
                this.OnPropertyChanged("SpecifiedList");
                this.OnPropertyChanged("AllResult");
                this.OnPropertyChanged("SelectedValue");
                OnPropertyChanged("SelectEditedValue");
            }
        }

        /// <summary>
        /// Changing the flow drops the cached picker values; the flow is run again on the next
        /// AllResult read.
        /// </summary>
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Flow", 2)]
        [PropertyHiddenByValue("ShowPicker", ShowPicker.FromFlow, false)]
        [ElementRegistrationPickerEditor(ElementType.Flow)]
        [NoRuntimeEditable]
        public string FlowId
        {
            get { return this.flowId; }
            set
            {
                this.allResult = null;
                this.flowId = value;
                OnPropertyChanged("FlowId");
                OnPropertyChanged("AllResult");
                OnPropertyChanged("SelectedValue");
                OnPropertyChanged("SelectEditedValue");
            }
        }

        /// <summary>
        /// Dropdown selection used when EnableOther is off. The editor draws its choices from
        /// AllResult.
        /// </summary>
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Select Value", 3)]
        [PropertyHiddenByValue("ShowPicker", ShowPicker.No, true)]
        [PropertyHiddenByValue("EnableOther", false, false)]
        [SelectStringEditor("AllResult", SelectStringEditorType.DropdownList, true)]
        [NoFlowStepEditable]
        [RuntimeEditableName("ValueName", RuntimeEditableNameType.PropertyName)]
        public string SelectedValue
        {
            get
            {
                return this.selectedValue;
            }
            set
            {
                string oldValue = selectedValue;
                // Example: " North " is stored as "North". With a picker on and EnableOther off,
                // the trimmed text also becomes the filter Value. The cache is cleared only when
                // the trimmed value changed.
                this.selectedValue = value?.Trim();
                if (ShowPicker != ShowPicker.No && !EnableOther)
                {
                    Value = this.selectedValue;
                }
                // Clear cache value
                if (this.selectedValue != oldValue)
                    this.allResult = null;

                this.OnPropertyChanged("SelectedValue");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Free-text editable dropdown used when EnableOther is on, so users can type a value that
        /// is not in the list. Unlike SelectedValue, the input is not trimmed.
        /// </summary>
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Select Value", 3)]
        [PropertyHiddenByValue("ShowPicker", ShowPicker.No, true)]
        [PropertyHiddenByValue("EnableOther", true, false)]
        [EditableDropDownEditor("AllResult")]
        [NoFlowStepEditable]
        [RuntimeEditableName("ValueName", RuntimeEditableNameType.PropertyName)]
        public string SelectEditedValue
        {
            get
            {
                return this.selectEditedValue;
            }
            set
            {
                string oldValue = selectEditedValue;
                this.selectEditedValue = value;                    

                if (ShowPicker != ShowPicker.No && EnableOther)
                {
                    Value = value;
                }
                
                if (this.selectedValue != oldValue)
                    this.allResult = null;

                this.OnPropertyChanged("SelectEditedValue");
            }
        }
                

        /// <summary>
        /// Gives the query key that ProcessQueryString looks for first, for example
        /// "Region.Value=".
        /// </summary>
        public string GetExampleQueryParameters()
        {
            return $@"{this.Name}.Value=";
        }

        /// <summary>
        /// Example: for a filter named Region, "Region.Value=North" sets Value to "North", and a
        /// bare "Region=North" is accepted only when the ".Value" key is absent. If neither key is
        /// present, Value is cleared to null.
        /// </summary>
        public void ProcessQueryString(string queryString)
        {
            NameValueCollection values = HttpUtility.ParseQueryString(queryString);
            string key = values.AllKeys.Contains(this.Name + ".Value") ? this.Name + ".Value" : this.Name;
            if (values.AllKeys.Contains(key))
            {
                this.Value = values[key];
            }
            else
            {
                this.Value = null;
            }
        }

        /// <summary>
        /// Describes the single string input, named to match the query-string key "Name.Value".
        /// </summary>
        public DataDescription[] GetFilterDataDescription()
        {
            DataDescription descriptionValue = new DataDescription(typeof(string), Name + ".Value");
            return new[] { descriptionValue };
        }

        /// <summary>
        /// Notifies editors without clearing allResult, so they reread the cached list rather than
        /// trigger a new query.
        /// </summary>
        public void Refresh()
        {
            this.OnPropertyChanged("AllResult");
            this.OnPropertyChanged("SelectedValue");            
        }
    }
}
