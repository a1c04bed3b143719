using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.ProjectConversion.RuleImport;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.TruthTable
{
    /// <summary>
    /// utility functions for doing the basics with a decision table
    /// </summary>
    public static class TruthTableHelper
    {

        private static Log LOG = new Log(typeof(TruthTableHelper));
        
        public const string RESULT_COL_ID = "RESULT";

        /// <summary>
        /// Get if a step is represents the table row steps
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public static bool IsRow(this RuleStep step)
        {
            return step.StepType == RuleStepType.AllGroup 
                   && step.Rule != null
                   && step.Rule.IsTruthTable
                   && !step.IsRoot;
        }

        /// <summary>
        /// Get the number of rows in the decision table
        /// </summary>
        /// <returns></returns>
        public static int GetRowCount(Rule r)
        {
            // table is root>any-path>all-path

            // get the at least 1 path
            RuleStep root = r.GetRootStep();
            if (root == null) return 0;

            RuleStep anyPath = r.GetStepsByParentId(root.Id, RuleStepType.AnyGroup).FirstOrDefault();
            if (anyPath == null) return 0;

            return r.GetStepsByParentId(anyPath.Id, RuleStepType.AllGroup).Count();
        }

        /// <summary>
        /// get how many conditions there are on each row.
        /// </summary>
        /// <returns></returns>
        public static int GetRuleCount(Rule r)
        {
            // table is root>any-path>all-path

            // get the at least 1 path
            RuleStep root = r.GetRootStep();
            if (root == null) return 0;

            RuleStep anyPath = r.GetStepsByParentId(root.Id, RuleStepType.AnyGroup).FirstOrDefault();
            if (anyPath == null) return 0;

            RuleStep allPath = r.GetStepsByParentId(anyPath.Id, RuleStepType.AllGroup).FirstOrDefault();
            if (allPath == null) return 0;

            return r.GetStepsByParentId(allPath.Id, RuleStepType.Step).Count();
        }

        /// <summary>
        /// Get the steps till conditions that are for row row
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public static RuleStep[] GetRulesAtRow(Rule rule, int row)
        {
            RuleStep[] rowSteps = GetRows(rule);
            if (rowSteps == null || row < 0 || row >= rowSteps.Length)
                throw new ArgumentOutOfRangeException("row");

            // this is a further branch from this path
            return rule.GetStepsByParentId(rowSteps[row].Id, RuleStepType.Step).ToArray();
        }

        /// <summary>
        /// gets all the outcomes at the row.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public static DataPair[] GetOutcomesAtRow(Rule r, int row)
        {
            return null;
        }

        /// <summary>
        /// Delete the row at this index.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="r"></param>
        public static void DeleteRow(Rule r, int row)
        {
            RuleStep[] rowSteps = GetRows(r);
            if (rowSteps == null || row < 0 || row >= rowSteps.Length)
                throw new ArgumentOutOfRangeException("row");

            r.RemoveStep(rowSteps[row]);
        }

        /// <summary>
        /// Gets all of the types for input/output parameters.
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public static RuleParameter[] GetOutcomeTypes(Rule r)
        {
            return null;
        }

        /// <summary>
        /// Inserts a row and sets up an all path for it based on the conditions in the original any group
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="any">The any group step that represears the decision table's "rows"</param>
        /// <returns></returns>
        public static RuleStep AddRow(Rule rule, RuleStep any, int? stepPosition = null)
        {
            // The first existing row serves as the template, so a new row gets one condition cell
            // per column with the same anchor and verb; when there is no row yet the new row has
            // no cells.
            var rowAllGroupTemplate = rule.Steps?.FirstOrDefault(s => s.ParentGroupId == any.Id && s.StepType == RuleStepType.AllGroup);
            var conditionSteps = rowAllGroupTemplate != null
                ? rule.Steps.Where(s => s.ParentGroupId == rowAllGroupTemplate.Id && s.StepType == RuleStepType.Step)
                    .ToArray()
                : Array.Empty<RuleStep>();

            // Insert row
            var rowAllGroup = new RuleStep(new AllGroupStep()) {ParentGroupId = any.Id};
            rule.AddStep(rowAllGroup, stepPosition ?? rule.Steps.Length);

            foreach (var condition in conditionSteps)
            {
                var ruleStep = new RuleStep { ParentGroupId = rowAllGroup.Id };
                // The step is added to the rule before the anchor and verb are cloned onto it.
                rule.AddStep(ruleStep);
                CloneAnchor(condition, ruleStep);
                CloneVerb(condition, ruleStep);
            }
            return rowAllGroup;
        }

        /// <summary>
        /// Add the new row before the provided row id
        /// </summary>        
        internal static RuleStep AddRowBefore(Rule rule, string beforeRowId)
        {        
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            RuleStep rowsParentStep = GetRowsParentStep(rule); 
            // The index is a position in the flat rule.Steps list, not a row number, because
            // AddRow passes it straight to AddStep as the insert position.
            int beforeRowIndex = rule.Steps.ToList()
                .FindIndex(step => step.Id == beforeRowId && IsRow(step));
            
            if (beforeRowIndex == -1)
            {
                throw new ArgumentException("Row is not found by provided id.");
            }
            
            return AddRow(rule, rowsParentStep, beforeRowIndex);            
        }

        /// <summary>
        /// Add the new row after the provided row id
        /// </summary>        
        internal static RuleStep AddRowAfter(Rule rule, string afterRowId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            RuleStep rowsParentStep = GetRowsParentStep(rule); 
            int afterRowIndex = rule.Steps.ToList()
                .FindIndex(step => step.Id == afterRowId && IsRow(step));
            
            if (afterRowIndex == -1)
            {
                throw new ArgumentException("Row is not found by provided id.");
            }
            
            // Inserting at the position right after the found row step places the new row group
            // immediately after it in rule.Steps; its condition cells are appended by AddRow.
            return AddRow(rule, rowsParentStep, afterRowIndex + 1);            
        }

        /// <summary>
        /// Moves column to the right for a tableheader at column headerStepId.
        /// </summary>
        internal static void MoveColumnToRight(Rule rule, string headerStepId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }
            
            int headerColumnsCount = GetTruthTableHeaderSteps(rule).Count(step => step.StepType == RuleStepType.Step);
            int columnIndex = GetColumnIndexByHeaderId(rule, headerStepId);

            
            if (columnIndex == -1)
            {
                throw new ArgumentException("Row is not found by provided id.");
            }

            // Do not move to the right when the column is already the last one
            if (columnIndex == headerColumnsCount - 1)
            {
                return;
            }
            
            rule.CachedExternalData = null; //externaldata should be null after truthtable changes happened
            RuleStep[] columnRuleSteps =  GetColumnByIndex(rule, columnIndex).ToArray();
            RuleStep[] nextColumnRuleSteps = GetColumnByIndex(rule, columnIndex + 1).ToArray();

            // The column steps are read once, before any move; both arrays hold one step per row
            // in row order, so index i pairs the two cells of the same row.
            for (var i = 0; i < columnRuleSteps.Length; i++)
            {
                // Each cell is placed after its right-hand neighbour in the same row, which swaps
                // the two columns row by row; the move relies on both columns having a cell in
                // every row.
                rule.MoveStepAfterStep(columnRuleSteps[i].Id, nextColumnRuleSteps[i].Id);
            }            
        }
        
        /// <summary>
        /// Moves column to the left for a tableheader at column headerStepId.
        /// </summary>
        internal static void MoveColumnToLeft(Rule rule, string headerStepId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }
            
            int columnIndex = GetColumnIndexByHeaderId(rule, headerStepId);
            
            if (columnIndex == -1)
            {
                throw new ArgumentException("Row is not found by provided id.");
            }

            // Do not move to the left when the column is already the first one
            if (columnIndex == 0)
            {
                return;
            }
            
            rule.CachedExternalData = null; //externaldata should be null after truthtable changes happened
            RuleStep[] columnRuleSteps =  GetColumnByIndex(rule, columnIndex).ToArray();
            RuleStep[] previousColumnRuleSteps = GetColumnByIndex(rule, columnIndex - 1).ToArray();

            for (var i = 0; i < columnRuleSteps.Length; i++)
            {
                // Mirror of the right move: each cell goes before its left-hand neighbour in the
                // same row, so the two columns swap in every row.
                rule.MoveStepBeforeStep(columnRuleSteps[i].Id, previousColumnRuleSteps[i].Id);
            }            
        }

        /// <summary>
        /// Add the new column before the provided column id
        /// </summary>        
        internal static List<RuleStep> AddColumnBefore(Rule rule, string beforeHeaderStepId)
        {        
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }
            
            int columnIndex = GetColumnIndexByHeaderId(rule, beforeHeaderStepId);
            
            if (columnIndex == -1)
            {
                throw new ArgumentException("Row is not found by provided id.");
            }

            rule.CachedExternalData = null; //externaldata should be null after truthtable changes happened
            // This sequence is lazy and re-reads the rows on each step, while the loop body
            // inserts new steps into the rule.
            IEnumerable<RuleStep> columnRuleSteps = GetColumnByIndex(rule, columnIndex);
            var newColumnRuleSteps = new List<RuleStep>();
            
            foreach (RuleStep step in columnRuleSteps)
            {
                // The position is looked up again for every cell because each insert shifts the
                // indexes of later steps in rule.Steps; an index computed once up front would
                // drift by one per earlier row.
                int stepPosition = rule.Steps.ToList().FindIndex(item => item.Id == step.Id);
                // The new cell takes the row's parent group and the position of the existing cell,
                // so it lands just before it in that row; it starts disabled until a condition is
                // set.
                newColumnRuleSteps.Add(rule.AddStep(new RuleStep { ParentGroupId = step.ParentGroupId, IsDisabled = true}, stepPosition));
            }

            return newColumnRuleSteps;
        }

        /// <summary>
        /// Add the new column after the provided column id
        /// </summary>        
        internal static List<RuleStep> AddColumnAfter(Rule rule, string afterHeaderStepId)
        {        
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }
            
            int columnIndex = GetColumnIndexByHeaderId(rule, afterHeaderStepId);
            
            if (columnIndex == -1)
            {
                throw new ArgumentException("Row is not found by provided id.");
            }

            rule.CachedExternalData = null; //externaldata should be null after truthtable changes happened
            IEnumerable<RuleStep> columnRuleSteps = GetColumnByIndex(rule, columnIndex);
            var newColumnRuleSteps = new List<RuleStep>();
            
            foreach (RuleStep step in columnRuleSteps)
            {
                int stepPosition = rule.Steps.ToList().FindIndex(item => item.Id == step.Id);
                // Inserting at position + 1 puts the new cell directly after the existing cell of
                // the same row; the index is recomputed per row for the same reason as in the
                // before case.
                newColumnRuleSteps.Add(rule.AddStep(new RuleStep { ParentGroupId = step.ParentGroupId, IsDisabled = true}, stepPosition + 1));
            }

            return newColumnRuleSteps;
        }

        /// <summary>
        /// Gets column index by provided TableHeader rulestep id
        /// </summary>        
        private static int GetColumnIndexByHeaderId(Rule rule, string headerStepId)
        {
            // In order to get column index for getting its values, we need to know column index of
            // provided headerStepId. It can be done only with comparing ids of header step ruleSteps
            RuleStep[] headerColumnRuleSteps = GetTruthTableHeaderSteps(rule);
            // Only plain steps count as columns when finding a header, so a group placed under the
            // first row is never matched.
            return headerColumnRuleSteps.Where(step => step.StepType == RuleStepType.Step).ToList().FindIndex(step => step.Id == headerStepId);
        }
        
        /// <summary>
        /// update the value in a specific row.
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="any"></param>
        /// <param name="updateRowId"></param>
        /// <param name="data"></param>
        public static void UpdateRow(Rule rule, RuleStep any, string updateRowId, RuleEditStructure[] data)
        {
            RuleStep updateRow = rule.GetStepsByParentId(any.Id, RuleStepType.AllGroup).FirstOrDefault(r => r.Id == updateRowId);
            UpdateRow(rule, updateRow, data);
        }

        public static void UpdateRow(Rule rule, RuleStep updateRow, RuleEditStructure[] data)
        {
            if (updateRow == null)
            {
                throw new InvalidOperationException("Truth table row not found.");
            }

            // no data to set
            if (data == null || data.Length == 0) return;

            //get the actual rule steps belonging to the row
            RuleStep[] ruleSteps = rule.GetStepsByParentId(updateRow.Id, RuleStepType.Step).ToArray();

            // Columns are identified by the ids of the first row's cells, and the index from this
            // map picks the cell at the same position in the row being updated. For example, if
            // the first row's cells are A, B and C, a ColumnId of B updates the second cell of
            // this row.
            var firstRowIdToIndex = GetFirstRowIdToIndex(rule);
            foreach (RuleEditStructure field in data)
            {
                if (field == null) continue;

                LOG.Debug("Updating column {0}", field.ColumnId);

                // ToDictionary throws on two values with the same name, so every name may appear
                // only once per field.
                Dictionary<string, object> valuesMap = (field.Values ?? Array.Empty<DataPair>()).ToDictionary(dp => dp.Name, dp => dp.OutputValue);

                // All fields must have the first row's id passed to them in order to update the correct column
                if (string.IsNullOrEmpty(field.ColumnId) || !firstRowIdToIndex.ContainsKey(field.ColumnId) && field.ColumnId != RESULT_COL_ID)
                    throw new LoggedException("You must specify the column id for a rule condition or 'RESULT' for the result column when setting data.");

                // Update results
                if (field.ColumnId == RESULT_COL_ID)
                {
                    LOG.Debug("Updating result data.");

                    // A multiple-output rule gets one mapping per defined output, each named
                    // "Specified " followed by the output name; outputs with no value in the map
                    // keep their existing mapping.
                    if (rule.IsMultiOutcomes) // MultipleOutputRule
                    {
                        // Loop across all defined outputs, and if there is data for it,
                        // create a constant input, otherwise a NullInput
                        foreach (DataDescription dataDescription in rule.DefinedOutputDataDescriptions ?? Array.Empty<DataDescription>())
                        {
                            if (valuesMap.ContainsKey(dataDescription.Name))
                            {
                                // The ignore and null markers are checked before the value is used
                                // as a constant, so they produce ignore and null mappings instead
                                // of constants holding the marker objects.
                                if (valuesMap[dataDescription.Name] is TruthTableServiceIgnoreMapping)
                                {
                                    updateRow.AddInputMapping(new IgnoreInputMapping
                                    {
                                        InputDataName = $"Specified {dataDescription.Name}"
                                    });
                                }
                                else if (valuesMap[dataDescription.Name] is TruthTableServiceNullMapping)
                                {
                                    updateRow.AddInputMapping(new NullInputMapping
                                    {
                                        InputDataName = $"Specified {dataDescription.Name}"
                                    });
                                }
                                else
                                {
                                    // A null value in the map means the output is ignored for this
                                    // row, not set to a null constant.
                                    updateRow.AddInputMapping(valuesMap[dataDescription.Name] != null
                                            ? CreateConstantInputMapping(updateRow, $"Specified {dataDescription.Name}", valuesMap[dataDescription.Name])
                                            : new IgnoreInputMapping { InputDataName = $"Specified {dataDescription.Name}" }
                                    );
                                }
                            }
                        }
                    }

                    // Create a single "Specified Outcome Data" constant input mapping
                    else
                    {
                        // For backwards compatibility when the OverrideOutputValue always is false, but data is populated.
                        if (valuesMap.ContainsKey("Specified Outcome Data"))
                        {
                            // Any supplied outcome data switches the row to an overridden output,
                            // even if the caller left OverrideOutputValue false.
                            updateRow.OverrideOutputValue = true;
                            if (valuesMap["Specified Outcome Data"] is TruthTableServiceIgnoreMapping)
                            {
                                updateRow.AddInputMapping(new IgnoreInputMapping
                                {
                                    InputDataName = "Specified Outcome Data"
                                });
                            }
                            else if (valuesMap["Specified Outcome Data"] is TruthTableServiceNullMapping)
                            {
                                updateRow.AddInputMapping(new NullInputMapping
                                {
                                    InputDataName = "Specified Outcome Data"
                                });
                            }
                            else
                            {
                                updateRow.AddInputMapping(valuesMap["Specified Outcome Data"] != null
                                    ? CreateConstantInputMapping(updateRow, "Specified Outcome Data", valuesMap["Specified Outcome Data"])
                                    : new IgnoreInputMapping { InputDataName = "Specified Outcome Data" }
                                );
                            }
                        }
                    }
                    
                    LOG.Debug("Updating result data complete success.");

                    // The result column has no condition cell, so the cell lookup below must not
                    // run for it.
                    continue;
                }

                // Update step
                RuleStep updateRuleStep = firstRowIdToIndex.ContainsKey(field.ColumnId) ? ruleSteps[firstRowIdToIndex[field.ColumnId]] : null;
                // Cells without a wrapped step or anchor are skipped silently, so fields aimed at
                // empty cells change nothing.
                if (updateRuleStep == null || updateRuleStep.WrappedStep == null || updateRuleStep.AnchorData == null) continue;
                foreach (DataDescription input in (updateRuleStep.InputData ?? Array.Empty<DataDescription>()).Where(i => i != null))
                {
                    if (valuesMap.ContainsKey(input.Name))
                    {
                        // If set to null, check first and see if the anchor is the only segment and this step can be skipped
                        if (valuesMap[input.Name] == null)
                        {
                            //can we skip this one?
                            SequenceBuilder sequenceBuilder = updateRuleStep?.GetSequenceBuilder();
                            SelectValuePiece anchor = sequenceBuilder?.GetByIndex(0);

                            // A null value only acts when the cell's sequence is a single piece
                            // that can be edited as a string; otherwise the existing mapping stays
                            // as it is.
                            if (sequenceBuilder?.Count() == 1 && (anchor?.IsEditableAsString ?? false))
                            {
                                // clear it if is nullable data or remove it from the rule
                                DataDescription dd = rule.InputData.FirstOrDefault(x => x.Name == anchor.PropertyName);
                                // When the anchor's rule input can hold null, a constant null is
                                // stored; otherwise a null input mapping is used.
                                if (dd != null && dd.CanBeNull)
                                {
                                    updateRuleStep.AddInputMapping(new ConstantInputMapping{
                                        InputDataName = input.Name,
                                        Value = null
                                    });
                                }
                                else
                                {
                                    updateRuleStep.AddInputMapping(new NullInputMapping
                                    {
                                        InputDataName = input.Name
                                    });
                                }
                            }
                        }
                        else if (valuesMap[input.Name] is TruthTableServiceIgnoreMapping)
                        {
                            updateRuleStep.AddInputMapping(new IgnoreInputMapping
                            {
                                InputDataName = input.Name
                            });
                        }
                        else if (valuesMap[input.Name] is TruthTableServiceNullMapping)
                        {
                            updateRuleStep.AddInputMapping(new NullInputMapping
                            {
                                InputDataName = input.Name
                            });
                        }
                        else
                        {
                            //We are setting it to empty string, should treat it as constant value
                            updateRuleStep.AddInputMapping(CreateConstantInputMapping(updateRuleStep, input.Name, valuesMap[input.Name]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a regular constant input mapping
        /// </summary>
        /// <param name="ruleStep"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static ConstantInputMapping CreateConstantInputMapping(RuleStep ruleStep, string name, object value)
        {
            DataDescription field = ruleStep.InputData.FirstOrDefault(it => it.Name == name);

            if (field == null)
            {
                throw new LoggedException($"RuleStep {ruleStep.GetType()} has no input with name '{name}'");
            }
            
            return new ConstantInputMapping(field) { Value = value };
        }
        
        /// <summary>
        /// Gets all firsts row ids in order with their corresponding indexes.
        /// </summary>        
        public static IDictionary<string, int> GetFirstRowIdToIndex(Rule rule)
        {            
            RuleStep firstRow = GetFirstRow(rule);
            // Indexes are positions among the first row's condition steps; null entries leave a
            // gap in the numbering instead of shifting later cells.
            RuleStep[] ruleSteps = rule.GetStepsByParentId(firstRow.Id, RuleStepType.Step).ToArray();
            
            var ruleToIndexDictionary = new Dictionary<string, int>();
            for (var i = 0; i < ruleSteps.Length; i++)
            {
                RuleStep ruleStep =ruleSteps[i];
                if (ruleStep != null)
                {
                    ruleToIndexDictionary[ruleStep.Id] = i;
                }
            }

            return ruleToIndexDictionary;
        }

        /// <summary>
        /// update the anchor mapping for a specific column.
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="headerStepId">The step ID of the header for the column you are setting</param>
        /// <param name="anchorData"></param>
        /// <param name="mapping"></param>
        internal static void UpdateColumnMapping(Rule rule, string headerStepId, DataDescription anchorData, IInputMapping mapping)
        {
            int columnIndex = GetTruthTableHeaderSteps(rule).Where(a => a.StepType == RuleStepType.Step).ToList().FindIndex(a => a.Id == headerStepId);

            if (columnIndex < 0)
                throw new InvalidOperationException("Header Step not found.");

            // loop across each row
            int rowCount = GetRowCount(rule);
            for (int i = 0; i < rowCount; i++)
            {
                var conditions = GetRulesAtRow(rule, i);

                // The header index is used as a cell index in every row, which relies on all rows
                // having their cells in the same column order.
                var condition = conditions[columnIndex];
                // Each row gets its own copy of the anchor and mapping, so a later edit to one
                // cell does not change the others.
                condition.AnchorData = (anchorData == null) ? null : ObjectGraphSerializer.Clone(anchorData);
                condition.AnchorDataMapping = (mapping == null) ? null : ObjectGraphSerializer.Clone(mapping);
            }
        }

        /// <summary>
        /// Update the anchor mapping for steps.
        /// </summary>
        /// <param name="rule">Rule reference.</param>
        /// <param name="stepIds">Step Ids to update.</param>
        /// <param name="piece">The new value.</param>
        internal static void UpdateAnchorMappingForSteps(Rule rule, IEnumerable<string> stepIds, SelectValuePiece piece)
        {
            foreach (var stepId in stepIds)
            {
                rule.GetStepById(stepId).SetAnchorMapping(piece == null ? null : ObjectGraphSerializer.Clone(piece));
            }
        }

        internal static RuleStep[] GetTruthTableHeaderSteps(Rule rule)
        {
            RuleStep firstRow = GetFirstRow(rule);

            // The header is represented by the anchor segments in the first "All" branch.
            return rule.Steps.Where(s => s != null && s.ParentGroupId == firstRow.Id).ToArray();
        }

        /// <summary>
        /// getsthe step that is the root to the "Any"  (parent of all) path steps
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        internal static RuleStep GetRowsParentStep(Rule rule)
        {
            // table is root>any-path>all-path

            // get the at least 1 path
            RuleStep root = rule.GetRootStep();
            if (root == null)
                throw new InvalidOperationException("No root step found.");

            RuleStep anyPath = rule.GetStepsByParentId(root.Id, RuleStepType.AnyGroup).FirstOrDefault();
            if (anyPath == null)
                throw new InvalidOperationException("Invalid truth table structure.");

            return anyPath;
        }

        /// <summary>
        /// Gets the first row in the table that has the cell's for the header
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public static RuleStep GetFirstRow(Rule rule)
        {
            RuleStep anyPath = GetRowsParentStep(rule);

            RuleStep firstAll = rule.GetStepsByParentId(anyPath.Id, RuleStepType.AllGroup).FirstOrDefault();
            if (firstAll == null)
                throw new InvalidOperationException("Invalid truth table structure.");
            return firstAll;
        }

        /// <summary>
        /// Returns the row step for the provided row index.
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="rowIndex"></param>
        /// <param name="errorIfNotFound"></param>
        /// <returns></returns>
        public static RuleStep GetRowByIndex(Rule rule, int rowIndex, bool errorIfNotFound = true)
        {
            RuleStep[] rows = GetRows(rule);
            if (rowIndex < 0 || rowIndex >= rows.Length)
            {
                string message = "Row is not found by index: " + rowIndex;
                if (errorIfNotFound)
                {
                    throw new LoggedException(message);
                }
            
                // With errorIfNotFound false, an index out of range returns null instead of
                // throwing.
                return null;
            }

            // The rows are read a second time here; the bounds check above used the first read.
            return GetRows(rule)[rowIndex];
        }

        /// <summary>
        /// Gets table row steps.
        /// </summary>
        /// <returns></returns>
        internal static RuleStep[] GetRows(Rule rule)
        {            
            RuleStep anyPath = GetRowsParentStep(rule);
            RuleStep[] rows = rule.GetStepsByParentId(anyPath.Id, RuleStepType.AllGroup).ToArray();
            return rows;
        }

        /// <summary>
        /// Gets a conditions corresponding to the selected column index.
        /// </summary>        
        internal static IEnumerable<RuleStep> GetColumnByIndex(Rule rule, int columnIndex)
        {
            // Get column by condition index from each row. Same index always corresponds to
            // the same column in rows
            int rowsCount = GetRowCount(rule);
            for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
            {
                RuleStep[] ruleSteps = GetRulesAtRow(rule, rowIndex);
                // The same index picks the same column in every row because each row keeps its
                // cells in header order.
                yield return ruleSteps[columnIndex];
            }
        }

        internal static bool IsFirstRowStep(RuleStep step)
        {
            // A step belongs to the first row when its parent group is that row; GetFirstRow
            // throws if the table has no rows.
            return TruthTableHelper.GetFirstRow(step.Rule).Id == step.ParentGroupId;
        }

        /// <summary>
        /// Clones the anchor.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        internal static void CloneAnchor(RuleStep from, RuleStep to)
        {
            // Only a specified anchor is copied; otherwise the target keeps whatever anchor it
            // already had.
            if(from.IsAnchorDataSpecified)
            {
                to.AnchorData = from.AnchorData == null ? null : ObjectGraphSerializer.Clone(from.AnchorData);
                to.AnchorDataMapping = from.AnchorDataMapping == null ? null : ObjectGraphSerializer.Clone(from.AnchorDataMapping);
            }
        }

        /// <summary>
        /// clones the verb.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        internal static void CloneVerb(RuleStep from, RuleStep to)
        {
            to.WrappedStep = from.WrappedStep == null ? null : ObjectGraphSerializer.Clone(from.WrappedStep);
            to.EvaluateWithNot = from.EvaluateWithNot;
        }

        /// <summary>
        /// clone the table's header steps.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        internal static DataPair[] CloneHeaderSteps(Rule from, Rule to)
        {
            List<DataPair> ret = new List<DataPair>();
            RuleStep allGroupStep = GetFirstRow(to);
            // The existing header cells are removed first, so the target's first row afterwards
            // holds only the cells cloned from the source.
            foreach (RuleStep item in (to.Steps ?? Array.Empty<RuleStep>()).Where(s => s != null && s.ParentGroupId == allGroupStep.Id))
            {
                to.RemoveStep(item);
            }

            RuleStep[] headers = TruthTableHelper.GetTruthTableHeaderSteps(from);
            foreach (RuleStep header in headers)
            {
                RuleStep templateStep = new RuleStep();
                templateStep.ParentGroupId = allGroupStep.Id;
                to.AddStep(templateStep);

                CloneAnchor(header, templateStep);
                CloneVerb(header, templateStep);
                // Each pair holds the new cell id and the name of its first input, or "Value" when
                // the cell has no inputs.
                ret.Add(new DataPair(templateStep.Id, templateStep.InputData.FirstOrDefault()?.Name ?? "Value"));
            }

            return ret.ToArray();
        }

        internal static IInputMapping GetDefaultValueMapping(Rule rule, string resultName)
        {
            // Default results are stored on the data override step under the result name followed
            // by " [Default]"; for example, a result named Price uses "Price [Default]".
            string fullResultName = $"{resultName} [Default]";
            return FlowUtilities.GetMappingForInput((rule.GetDataOverrideStep().InputMapping ?? Array.Empty<IInputMapping>()), fullResultName);
        }

        internal static IEnumerable<(DataDescription result, IInputMapping mapping)> GetDefaultOutputs(Rule rule)
        {
            // A data return rule has one default; a multiple-output rule has one default per
            // defined output; any other rule type has none.
            if (rule.RuleType == RuleType.DataReturnRule)
            {
                //single result for non multi
                DataDescription result = rule.SingleOutput;
                IInputMapping defaultMapping = GetDefaultValueMapping(rule, result.Name);
                return new (DataDescription result, IInputMapping mapping)[] { (result, defaultMapping) };
            }
            else if(rule.IsMultiOutcomes) // multi
            {
                return (rule.DefinedOutputDataDescriptions ?? Array.Empty<DataDescription>())                    
                    .Select(dd=>
                    {
                        IInputMapping defaultMapping = GetDefaultValueMapping(rule, dd.Name);
                        return (dd, defaultMapping);
                    });
            }
            return Array.Empty<(DataDescription result, IInputMapping mapping)>(); 
        }

        /// <summary>
        /// Gets the output value from a row
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="rowIndex"></param>
        /// <param name="outputDataName"></param>
        /// <returns></returns>
        public static object GetOutputConstantValue(Rule rule, int rowIndex, string outputDataName)
        {
            RuleStep rowStep = GetRowByIndex(rule, rowIndex);
            // Row outputs are read from the mapping named "Specified " followed by the output
            // name; anything other than a constant gives null.
            var mapping = FlowUtilities.GetMappingForInput(rowStep.InputMapping, $"Specified {outputDataName}");
            if (mapping is ConstantInputMapping cMapping)
            {
                return cMapping.Value;
            }
            return null;
        }

        /// <summary>
        /// sets an output value in a row of truth table
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="rowIndex"></param>
        /// <param name="outputDataName"></param>
        /// <param name="outputValue"></param>
        public static void SetOutputValue(Rule rule, int rowIndex, string outputDataName, string outputValue)
        {
            RuleStep rowStep = GetRowByIndex(rule, rowIndex);
            SetOutputValueFromString(rule, rowStep, outputDataName, outputValue);
        }

        /// <summary>
        /// Sets the  a field on the output of the truth table
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="rowStep">the step <see cref="GetRowByIndex"/> method to retrieve</param>
        /// <param name="outputDataName"></param>
        /// <param name="outputValue"></param>
        public static void SetOutputValueFromString(Rule rule, RuleStep rowStep, string outputDataName, string outputValue)
        {
            // The single-result case is keyed on the fixed name "Specified Outcome Data"; other
            // names are ignored for data return rules.
            if (rule.RuleType == RuleType.DataReturnRule && outputDataName == "Specified Outcome Data")
            {
                IInputMapping mapping = FlowUtilities.GetMappingForInput((rowStep.InputMapping ?? Array.Empty<IInputMapping>()), "Specified Outcome Data");
                var outputDescription = new DataDescription(rule.OverrideOutputType, "Specified Outcome Data", rule.IsList, true, false);
                rowStep.AddInputMapping(mapping.SetInputMappingValueFromString(outputValue, outputDescription));
            }
            if (rule.IsMultiOutcomes)
            {
                // For a multiple-output rule the name must match a defined output, otherwise the
                // call throws.
                var outputDescription = rule.DefinedOutputDataDescriptions?.FirstOrDefault(m => m.Name == outputDataName) ?? throw new InvalidOperationException("No editable output data found for the specified result.");
                
                //If a single value expected on this particular input, just set the first item
                var mapping = FlowUtilities.GetMappingForInput(rowStep.InputMapping, $"Specified {outputDataName}");
                rowStep.AddInputMapping(mapping.SetInputMappingValueFromString(outputValue, outputDescription));    
            }
            
        }

        public static object[] GetRuleStepConstantValues(RuleStep step)
        {
            //Helpers that make it easier to manipulate step outputs in the DataIntegration service
            var resList = new List<object>(step.InputData.Length);
            for (var i = 0; i < step.InputData.Length; i++)
            {
                resList.Add(GetRuleStepConstantValue(step, i));
            }

            return resList.ToArray();
        }
        
        /// <summary>
        /// Gets an input from the rule steps input
        /// </summary>
        /// <param name="step"></param>
        /// <param name="inputNum"></param>
        /// <returns></returns>
        public static object GetRuleStepConstantValue(RuleStep step, int inputNum = 0)
        {
            // An index past the end of InputData, or missing InputData, gives the same error as a
            // null input entry.
            var inputDataName = step.InputData?.Length > inputNum ? step.InputData[inputNum] : null; 
            if (inputDataName == null)
            {
                throw new InvalidOperationException("No input data found for the specified step.");
            }
            
            IInputMapping mapping = FlowUtilities.GetMappingForInput(step.InputMapping, step.InputData[inputNum]);
            if (mapping is ConstantInputMapping constMapping)
            {
                return constMapping.Value;
            }
            return null;
        }
        
        public static object GetRuleStepConstantValue(RuleStep step, string dataName)
        {
            if (step.InputMapping?.FirstOrDefault(m => m != null && m.InputDataName == dataName) is ConstantInputMapping constMapping)
            {
                return constMapping.Value;
            }
            return null;
        }

        /// <summary>
        /// Sets the an input value value on a rule step in the Truth table
        /// </summary>
        /// <param name="step">the step to set</param>
        /// <param name="values">an array of string values matching the step number of inputs</param>
        internal static void SetStepInputs(RuleStep step, string[] values)
        {
            // The value count must equal the input count exactly; each value is applied to the
            // input at the same position.
            if (step.InputData?.Length != values.Length)
            {
                throw new InvalidOperationException("Step has a different number of inputs");
            }
            
            // Set the input values
            for (int i = 0; i < step.InputData.Length; i++)
            {
                SetStepInputValue(step, step.InputData[i], values[i]);
            }
        }
        
        /// <summary>
        /// Sets the a step in the Truth table.  Should throw if this rule step has more than 1 input, use SetStepIntputs to
        /// set multiple inputs.
        /// </summary>
        /// <param name="step"></param>
        /// <param name="value"></param>
        internal static void SetStepInput(RuleStep step, string value)
        {
            // Only a step with exactly one input is accepted here; steps with no inputs or several
            // inputs throw.
            DataDescription input = step.InputData?.Length == 1 ? step.InputData[0] : null;
            if (input == null)
            {
                throw new InvalidOperationException("No editable input data found for the specified step.");
            }
            SetStepInputValue(step, input, value);
        }

        private static void SetStepInputValue(RuleStep step, DataDescription input, string value)
        {
            // The value replaces an existing mapping, so each input must already have one; a
            // missing mapping throws.
            IInputMapping mapping = FlowUtilities.GetMappingForInput(step.InputMapping, input);
            if (mapping == null)
                throw new LoggedException($"The corresponding input mapping is not found for {input}");

            step.AddInputMapping(mapping.SetInputMappingValueFromString(value, input));
        }
        
        /// <summary>
        /// sets a step in the Truth Table with an array of values to populate a list data in rule step.
        /// </summary>
        /// <param name="step"></param>
        /// <param name="valueList"></param>
        internal static void SetStepListValue(RuleStep step, string[] valueList)
        {
            DataDescription input = step.InputData?.Length == 1 ? step.InputData[0] : null;
            if (input == null)
            {
                throw new InvalidOperationException("No editable input data found for the specified step.");
            }
            // List values only go to a list input; the strings are converted to the input's native
            // type before being stored as a single constant.
            if (!input.IsList)
            {
                throw new BusinessRuleException("A single value expected by rule step on input");
            }
            step.AddInputMapping(new ConstantInputMapping(input)
            {
                Value = RuleImportUtils.ConvertFromStringList(valueList, DataUtilities.GetNativeType(input))
            });
        }
    }
}
