/*
 * Sets up a hidden report as the external data source of a truth-table rule, checks that report
 * against the rule's required fields, runs the rule by filtering the report's rows through its
 * header steps, and can copy such a rule into a regular truth table. SetupDataSource and
 * CreateReport create the report and keep its id in rule.ExternalDataSourceId, which every later
 * method reads. Run and RunAndGetOnlyFirstResult start from ExternalDataRuleDataSet.Create(rule),
 * hand the data set through each IExternalDataRuleStep header step in ExecutionPriority order,
 * then pass the surviving rows through the other header steps one by one in RunRemainingStep.
 * ConvertToTruthTable edits a new truth table in an edit session, then saves it and closes the
 * session.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.RuleExternalData
{
    /// <summary>
    /// Holds no state of its own: everything it reads or changes lives in the Rule, the stored
    /// report registration or the flow data passed in.
    /// </summary>
    public class TruthTableExternalDataEngine
    {
        /// <summary>
        /// A report is only created when the rule has no source id yet, so calling this again on a
        /// rule that already has one changes nothing.
        /// </summary>
        public static void SetupDataSource(Rule rule)
        {
            if (string.IsNullOrEmpty(rule.ExternalDataSourceId))
            {
                rule.ExternalDataSourceId = CreateReport(rule);
            }
        }

        /// <summary>
        /// If the report can't be loaded, only the rule's cached issues are returned. The report is
        /// loaded as the system user, not the current user.
        /// </summary>
        public static ValidationIssue[] GetValidation(Rule rule)
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            ReportDefinition report = ReportHelper.LoadReport(new SystemUserContext(), rule.ExternalDataSourceId);
            if (report != null)
            {
                // Saves the rule's current required fields into the stored report as a side
                // effect. The missing-column check below still reads the required fields from the
                // rule, not from the report.
                UpdateReportRequiredFields(rule, report);
                DataDescription[] invalidFields = GetColumnsMissingInReport(rule, report);
                foreach (DataDescription invalidField in invalidFields)
                {
                    result.Add(new ValidationIssue(rule.ExternalDataSourceId, "The external data source is missing column: " + invalidField.DisplayName, string.Empty, BreakLevel.Fatal, "ExternalDataSourceId"));
                }
            }

            // With a null cache or null issue list the comparison is false, so nothing is
            // appended.
            if (rule.CachedExternalData?.ValidationIssues?.Length > 0)
            {
                result.AddRange(rule.CachedExternalData.ValidationIssues);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Every call makes a new id from the rule id plus a new GUID, e.g.
        /// "R1.externaldata.&lt;guid&gt;". It does not set rule.ExternalDataSourceId;
        /// SetupDataSource does that with the returned id.
        /// </summary>
        public static string CreateReport(Rule rule)
        {
            string id = rule.Id + ".externaldata." + Guid.NewGuid().ToString();
            String name = rule.Name + ".External Data Report";

            ConfigurationStorageService.Instance.CreateReportWithId(UserContextHolder.GetCurrent(), id, rule.FolderId, name);

            ReportDefinition definition = null;
            // Reads back the registration that was just created so it can be marked hidden and
            // given a definition with the report name.
            ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), id, false);
            reg.Hidden = true;
            // Data already stored for the new id is kept and only its name is replaced; otherwise
            // an empty definition is used.
            if (reg.GetData(false) != null)
            {
                definition = ObjectGraphSerializer.Deserialize<ReportDefinition>(reg.GetData(false), DataGraph.ReferenceUpdatePolicy.Inherit);
            }
            else
            {
                definition = new ReportDefinition();
            }
            definition.ReportName = name;

            // Hidden and the serialized definition are only persisted by the Save that follows.
            reg.SetData(ObjectGraphSerializer.Serialize(definition));
            ConfigurationStorageService.Instance.Save(UserContextHolder.GetCurrent(), reg);
            return id;
        }

        /// <summary>
        /// Update fields on report based on required fields by passed rule.
        /// </summary>
        public static void UpdateReportRequiredFields(Rule rule, ReportDefinition report)
        {
            // A rule without a source id has no report to keep in sync, so the report is left as
            // it is.
            if (string.IsNullOrEmpty(rule.ExternalDataSourceId))
            {
                return;
            }
            DataDescription[] requiredFields = ExternalTruthTableHelper.GetRequiredFields(rule);

            // Fields that are already equal under DataDescription.FullEqual cause no write, so a
            // repeated validation does not save the report each time.
            if (ArrayUtilities.AreEqual(report.RequiredFields, requiredFields, DataDescription.FullEqual))
            {
                return;
            }
            // The in-memory report is changed even when its registration is not found below, and
            // in that case nothing is saved.
            report.RequiredFields = requiredFields;

            ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), rule.ExternalDataSourceId, false);
            if (reg != null)
            {
                ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), reg, WritableHelper.Write(report));
            }
        }

        internal static DataDescription[] GetColumnsMissingInReport(Rule rule, ReportDefinition report)
        {
            return GetColumnsMissingInReport(ExternalTruthTableHelper.GetRequiredFields(rule), report);
        }

        /// <summary>
        /// A required field counts as present when some report column matches it with null and
        /// read-only flags ignored. A list field is also accepted when a string column has the same
        /// name, e.g. a required list "Codes" is met by a string column "Codes". Empty required
        /// fields give an empty result.
        /// </summary>
        internal static DataDescription[] GetColumnsMissingInReport(DataDescription[] requiredFields, ReportDefinition report)
        {
            List<DataDescription> invalidFields = new List<DataDescription>();
            // Each report column is turned into a DataDescription once here, so the comparisons
            // below don't rebuild them per field.
            DataDescription[] reportColumns = report.Columns.Select((ReportColumn col) => col.GetDataDescription()).ToArray();
            foreach (DataDescription item in requiredFields)
            {
                if (!reportColumns.Any((DataDescription reportColumn) => reportColumn.EqualsWithoutNullAndReadonlyCheck(item)))
                {
                    if (item.IsList && reportColumns.Any((DataDescription reportColumn) => reportColumn.FullTypeName == typeof(string).FullName && reportColumn.Name == item.Name))
                    {
                        continue;
                    }

                    invalidFields.Add(item);
                }
            }
            return invalidFields.ToArray();
        }

        /// <summary>
        /// Runs External Truth Table and immediately stops on First Result.
        /// </summary>
        /// <returns>The result will be returned by the rule if successful.</returns>
        public static RuleEngine.RuleEngineOutput RunAndGetOnlyFirstResult(Rule rule, string ruleTrackingId, FlowStateData data)
        {
            // These defaults are returned when no row is left and the rule has no no-match
            // outcome: the False path with null output.
            var outputPath = RuleOutputPath.False;
            object resultValue = null;

            // Calculation is pretty much linear: Query Report cache -> Calculate data. Let's keep the code more or less sequential.
            string ruleId = rule.Id;
            ExternalDataRuleDataSet externalData = ExternalDataRuleDataSet.Create(rule);

            // Evaluate Header steps - have to be called before Query.
            RuleStep[] headerSteps = TruthTableHelper.GetTruthTableHeaderSteps(rule);
            // Only header steps that wrap IExternalDataRuleStep work on the whole data set. They
            // run in ascending ExecutionPriority, each with the step's anchor value and the full
            // flow data.
            ExecutionStepDataContext[] evalSteps = headerSteps
                .Where(step => step.WrappedStep is IExternalDataRuleStep)
                .Select(step => new ExecutionStepDataContext
                {
                    EvaluateWithNot = step.EvaluateWithNot,
                    RuleStepName = step.Name,
                    Step = (IExternalDataRuleStep)step.WrappedStep,
                    ExecutionData = new RuleStepExecutionData(ruleId, step.Id, ruleTrackingId, GetStepRunDataValues(step, data))
                    {
                        AllData = data
                    }
                }).OrderBy(x => x.Step.ExecutionPriority).ToArray();
            // Each Evaluate returns the data set that the next step receives, with the rule's skip
            // settings and the step's own NOT flag.
            foreach (var executionData in evalSteps)
            {
                string name = executionData.RuleStepName ?? ((executionData.Step == null) ? "Unknown Rule Step" : executionData.Step.GetType().Name);
                using (ProfileObject profiler = ProfilerService.StartProfile(ProfilerType.RuleStep, name))
                {
                    externalData = executionData.Step.Evaluate(
                        externalData,
                        executionData.ExecutionData,
                        new RuleStepEvaluateSettings
                        {
                            SkipIfNull = rule.IgnoreRulesWithNullValues,
                            SkipIfEmpty = rule.IgnoreRulesWithEmptyValues,
                            SkipIfValueMatch = rule.IgnoreRulesWithValuesMatching,
                            EvaluateWithNot = executionData.EvaluateWithNot
                        });
                }
            }

            // Evaluate the rest of the steps.
            RuleStep[] otherSteps = headerSteps.Where(x => !(x.WrappedStep is IExternalDataRuleStep)).ToArray();
            // The other header steps keep their header order and test the data row by row through
            // RunRemainingStep.
            int stepsLength = otherSteps.Length;
            for (int ii = 0; ii < stepsLength; ii++)
            {
                RuleStep stepToRun = otherSteps[ii];
                string name = stepToRun.Name ?? ((stepToRun.WrappedStep == null) ? "Unknown Rule Step" : stepToRun.WrappedStep.GetType().Name);
                using (ProfileObject profiler = ProfilerService.StartProfile(ProfilerType.RuleStep, name))
                {
                    // Only the last step stops at its first passing row. Earlier steps must keep
                    // every passing row so later columns can still reject them. With three steps,
                    // steps 0 and 1 filter fully and step 2 stops at the first row that passes.
                    externalData = RunRemainingStep(
                        stepToRun,
                        ruleId,
                        ruleTrackingId,
                        data,
                        externalData,
                        rule.IgnoreRulesWithNullValues,
                        rule.IgnoreRulesWithEmptyValues,
                        rule.IgnoreRulesWithValuesMatching,
                        // Ensure last Step will be run with OnlyFirstResult setting.
                        onlyFirstResult: ii == (stepsLength - 1));
                }
            }

            // Only the first surviving row is used. Its values are limited to names in
            // MultipleOutputDataDescriptions and then given to GetSingleValueIfAllowed.
            if (externalData.Data.Length > 0)
            {
                resultValue = rule.GetSingleValueIfAllowed(externalData.Data[0].RowData
                    // Filter out "add" columns e.g. 'Result' - it's internal and should not be in the final result.
                    .Where(x => rule.MultipleOutputDataDescriptions.Any(d => object.Equals(d.Name, x.Name))).ToArray());
                outputPath = RuleOutputPath.True;
            }
            else if (rule.HasNoMatchOutcome)
            {
                // With no matching row and a no-match outcome, the False-path results are built
                // with an extra Result pair set to false.
                DataPair[] outData = rule.GetResultsForOutcomePath(data, RuleOutputPath.False);
                resultValue = rule.BuildResultOutputData(outData, Array.Empty<DataPair>(), new DataPair[] { new DataPair("Result", false) }, RuleOutputPath.False);
                outputPath = RuleOutputPath.False;
            }
            // EndStep is always null, since this engine ends the rule itself.
            return new RuleEngine.RuleEngineOutput()
            {
                OutputPath = outputPath,
                OutputData = resultValue,
                EndStep = null,
            };
        }


        /// <summary>
        /// Runs External Truth Table.
        /// </summary>
        /// <returns>Array of TruthTableResult for each row in the truth table.</returns>
        public static TruthTableResult[] Run(Rule rule, string ruleTrackingId, FlowStateData data)
        {
            // Calculation is pretty much linear: Query Report cache -> Calculate data. Let's keep the code more or less sequential.
            string ruleId = rule.Id;
            // Unlike RunAndGetOnlyFirstResult, the step execution data below is built from the
            // rule object instead of its id.
            ExternalDataRuleDataSet externalData = ExternalDataRuleDataSet.Create(rule);

            // Evalute Header steps - have to be called before Query.
            RuleStep[] headerSteps = TruthTableHelper.GetTruthTableHeaderSteps(rule);
            ExecutionStepDataContext[] evalSteps = headerSteps
                .Where(step => step.WrappedStep is IExternalDataRuleStep)
                .Select(step => new ExecutionStepDataContext
                {
                    EvaluateWithNot = step.EvaluateWithNot,
                    RuleStepName = step.Name,
                    Step = (IExternalDataRuleStep)step.WrappedStep,
                    ExecutionData = new RuleStepExecutionData(rule, step.Id, ruleTrackingId, GetStepRunDataValues(step, data))
                    {
                        AllData = data
                    }
                }).OrderBy(x => x.Step.ExecutionPriority).ToArray();
            // Same header evaluation as RunAndGetOnlyFirstResult: each step's returned data set
            // feeds the next one.
            foreach (var executionData in evalSteps)
            {
                string name = executionData.RuleStepName ?? ((executionData.Step == null)
                    ? "Unknown Rule Step"
                    : executionData.Step.GetType().Name);
                using (ProfileObject profiler = ProfilerService.StartProfile(ProfilerType.RuleStep, name))
                {
                    externalData = executionData.Step.Evaluate(
                        externalData,
                        executionData.ExecutionData,
                        new RuleStepEvaluateSettings
                        {
                            SkipIfNull = rule.IgnoreRulesWithNullValues,
                            SkipIfEmpty = rule.IgnoreRulesWithEmptyValues,
                            SkipIfValueMatch = rule.IgnoreRulesWithValuesMatching,
                            EvaluateWithNot = executionData.EvaluateWithNot
                        });
                }
            }

            // Evaluate the rest of the steps.
            foreach (var stepToRun in headerSteps.Where(x => !(x.WrappedStep is IExternalDataRuleStep)))
            {
                // No step here stops early, so every row that passes all steps is returned.
                string name = stepToRun.Name ?? ((stepToRun.WrappedStep == null)
                    ? "Unknown Rule Step"
                    : stepToRun.WrappedStep.GetType().Name);
                using (ProfileObject profiler = ProfilerService.StartProfile(ProfilerType.RuleStep, name))
                {
                    externalData = RunRemainingStep(
                        stepToRun,
                        ruleId,
                        ruleTrackingId,
                        data,
                        externalData,
                        rule.IgnoreRulesWithNullValues,
                        rule.IgnoreRulesWithEmptyValues,
                        rule.IgnoreRulesWithValuesMatching);
                }
            }

            List<TruthTableResult> results = new List<TruthTableResult>();

            // The no-match result is only produced when no row is left. Such a result has no
            // RowStepId, and a null built value adds nothing. With no rows and no no-match
            // outcome, the loop below runs zero times and an empty array is returned.
            if (externalData.Data.Length == 0 && rule.HasNoMatchOutcome)
            {
                DataPair[] outData = rule.GetResultsForOutcomePath(data, RuleOutputPath.False);
                object resultValue = rule.BuildResultOutputData(outData, Array.Empty<DataPair>(), new DataPair[] { new DataPair("Result", false) }, RuleOutputPath.False);
                if (resultValue != null)
                {
                    results.Add(new TruthTableResult { Value = resultValue });
                }
            }
            else
            {
                foreach (ExternalDataRuleExecutionData dataResult in externalData.Data)
                {
                    // Each surviving row gives one result, tagged with the row's id.
                    IEnumerable<DataPair> outData = dataResult.RowData
                        // Filter out "add" columns e.g. 'Result' - it's internal and should not be in the final result.
                        .Where((x) => rule.MultipleOutputDataDescriptions.Any((d) => object.Equals(d.Name, x.Name)));
                    if (rule.CompileCompositeType)
                    {
                        // A composite type gets one built object per row from the output names and
                        // values, with Result set to true. Rows whose built value is null are
                        // skipped.
                        object resultValue = rule.BuildResultOutputData(outData.Select(v => new DataPair(v.Name, v.OutputValue)).ToArray(), null, new DataPair[] { new DataPair("Result", true) }, RuleOutputPath.True);
                        if (resultValue != null)
                        {
                            results.Add(new TruthTableResult
                            {
                                RowStepId = dataResult.Id,
                                Value = resultValue
                            });
                        }
                    }
                    else
                    {
                        // Without a composite type, the value is the array of all output values
                        // when the rule has multiple output data, otherwise the first value or
                        // null.
                        IEnumerable<object> objResults = outData.Select(v => v.OutputValue);
                        results.Add(new TruthTableResult
                        {
                            RowStepId = dataResult.Id,
                            Value = (rule.HasMultipleOutputData) ? objResults.ToArray() : objResults.FirstOrDefault()
                        });
                    }
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Returns at most one entry, the anchor name mapped to its value from the flow data. A
        /// data reference is replaced by the value it holds. Without a mapping or anchor data the
        /// dictionary is empty.
        /// </summary>
        private static Dictionary<string, object> GetStepRunDataValues(RuleStep ruleStep, FlowStateData data)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            IRuleStep unwrappedRuleStep = (IRuleStep)ruleStep.WrappedStep;
            if (ruleStep.AnchorDataMapping != null && unwrappedRuleStep.AnchorData != null && !values.ContainsKey(unwrappedRuleStep.AnchorData.Name))
            {
                object anchorValue = ruleStep.AnchorDataMapping.GetInputValue(unwrappedRuleStep, data, ruleStep.AnchorData.Type, ruleStep.AnchorData.IsList, ruleStep.AnchorData.Name);
                if (anchorValue is AbstractDataReference currDataWrapper)
                {
                    anchorValue = currDataWrapper.GetValue();
                }
                values.Add(unwrappedRuleStep.AnchorData.Name, anchorValue);
            }
            return values;
        }

        private static ExternalDataRuleDataSet RunRemainingStep(RuleStep ruleStep, string ruleId, string ruleTrackingId, FlowStateData data, ExternalDataRuleDataSet externalData, bool skipIfNull, bool skipIfEmpty, string[] skipIfValueMatch, bool onlyFirstResult = false)
        {
            // An empty data set or a missing input column returns the input set unchanged, so the
            // step then filters nothing.
            if (externalData.Data.Length == 0)
            {
                return externalData;
            }
            IRuleStep unwrappedRuleStep = (IRuleStep)ruleStep.WrappedStep;
            DataDescription[] inputs = ruleStep.InputData;
            RuleStepExecutionData stepRunData = default(RuleStepExecutionData);
            // Only the first input's column is looked up. The step's inputs are read from that
            // column onward: inputs A and B with A at column 4 take A from column 4 and B from
            // column 5.
            string name = ExternalTruthTableHelper.GetDataName(ruleStep, inputs.First());
            int index = ExternalTruthTableHelper.GetColumnNumber(externalData, name);
            if (index == -1)
            {
                return externalData;
            }
            List<ExternalDataRuleExecutionData> resultantData = new List<ExternalDataRuleExecutionData>();
            bool skipCheckValues = ArrayUtilities.IsNotEmpty(skipIfValueMatch);
            for (int i = 0; i < externalData.Data.Length; i++)
            {
                // Each row gets new execution data starting with the anchor value, so values from
                // one row never carry over to the next.
                stepRunData = new RuleStepExecutionData(ruleId, ruleStep.Id, ruleTrackingId, GetStepRunDataValues(ruleStep, data))
                {
                    AllData = data
                };
                for (int j = 0; j < inputs.Length; j++)
                {
                    string inputName = inputs[j].Name;
                    // Inputs without a name still use up their column offset but add no value.
                    if (!string.IsNullOrEmpty(inputName))
                    {
                        DataPair inputPair = externalData.Data[i].RowData[index + j];
                        stepRunData.Data.Add(inputName, inputPair.OutputValue);
                    }
                }

                bool canRun = false;
                if (RuleEngine.IsDebugging)
                {
                    RuleEngine.SendRuleStepExecutingEvent(ruleId, ruleTrackingId, ruleStep, data);
                }
                // The skip checks below test only the first value in the step's data. When one
                // applies, canRun becomes true, so the row is kept without running the step.
                object value = stepRunData.Data?.Values?.FirstOrDefault();
                // Don't run the step if value is null.
                if (skipIfNull && value == null)
                {
                    canRun = true;
                }
                // Don't run the step if string is empty.
                if (canRun == false)
                {
                    // Whitespace-only strings count as empty, not only "".
                    if (skipIfEmpty && value != null && value is string && string.IsNullOrWhiteSpace(value as string))
                    {
                        canRun = true;
                    }
                }
                // Don't run the step if value matchs a case.
                if (!canRun && skipCheckValues && value != null)
                {
                    string valStr = value.ToString();
                    foreach (string matchValue in skipIfValueMatch)
                    {
                        // An exact, case-sensitive comparison with the value's ToString output.
                        // The length check only skips unequal strings early.
                        if (matchValue.Length == valStr.Length && matchValue.Equals(valStr))
                        {
                            canRun = true;
                            break;
                        }
                    }
                }

                if (!canRun)
                {
                    // The step itself only runs when no skip rule has already decided the row.
                    canRun = unwrappedRuleStep.Run(stepRunData);
                }

                // Flipping steps have a special handling and evaluate based on what bool the step returns,
                // for compatibility, they should act differently.
                if (ruleStep.Rule != null && ruleStep.Rule.IsTruthTable && stepRunData.Data.TryGetValue(RuleStep.EVALUATES_TRUE, out var flipEvalueResult) && flipEvalueResult is bool bRes)
                {
                    // A false EVALUATES_TRUE entry left by the step in its data flips the result.
                    // EvaluateWithNot then applies on top: run true, flip false gives false, and
                    // NOT gives true again.
                    if (bRes == false)
                    {
                        canRun = !canRun;
                    }
                }

                canRun = ruleStep.EvaluateWithNot ? !canRun : canRun;

                if (RuleEngine.IsDebugging)
                {
                    // Debug listeners get the final decision together with the id of the row it
                    // applies to.
                    RuleEngine.SendRuleStepExecutedEvent(ruleId, ruleTrackingId, ruleStep, data, canRun, beyondThePath: false, externalData.Data[i].Id);
                }

                if (canRun)
                {
                    // Passing rows stay in their original order, which is why the first result in
                    // RunAndGetOnlyFirstResult is the earliest matching row.
                    resultantData.Add(externalData.Data[i]);
                }

                if (onlyFirstResult && canRun)
                {
                    break;
                }
            }

            // The new set only carries the kept rows in Data.
            return new ExternalDataRuleDataSet
            {
                Data = resultantData.ToArray()
            };
        }

        /// <summary>
        /// Converts External Truth Table onto a regular Truth Table. External Truth Table Id is required as a parameter.
        /// This method calculates all data, which could take a while.
        /// </summary>
        /// <param name="externalTruthTableId">Source External Truth Table id.</param>
        /// <param name="truthTableName">Desired Truth Table name.</param>
        public static string ConvertToTruthTable(string externalTruthTableId, string truthTableName)
        {
            AbstractUserContext user = UserContextHolder.GetCurrent();

            // A missing id or a rule that is not an external-data rule throws before anything is
            // created.
            Rule externalTruthTable = RuleEngine.LoadRuleByID(externalTruthTableId);

            if (externalTruthTable == null)
            {
                throw new InvalidOperationException("External Truth Table not found.");
            }

            if (!externalTruthTable.IsExternalDataRule())
            {
                throw new InvalidOperationException("Source is not External Truth Table.");
            }

            // The new truth table goes into the same folder as the source.
            string ruleId = TruthTableService.Instance.CreateTruthTable(user, externalTruthTable.FolderId, truthTableName);

            if (string.IsNullOrEmpty(ruleId))
            {
                throw new InvalidOperationException("Can't create a Truth Table.");
            }

            RuleEditSession editSession = RuleEditService.Instance.OpenRuleForEditing(user, ruleId);

            // All changes below are made to the rule held by the edit session and only stored when
            // the session is saved.
            Rule rule = RuleEditService.GetFlowFromSession(editSession.RuleSessionId);
            rule.InputData = externalTruthTable.InputData;
            rule.MultipleOutputData = externalTruthTable.MultipleOutputData;
            // Headers are cloned before they are read back, so the row structure is built against
            // the new rule's own header steps.
            TruthTableHelper.CloneHeaderSteps(externalTruthTable, rule);

            List<RuleStep> headers = TruthTableHelper.GetTruthTableHeaderSteps(rule).ToList();
            rule.HasNoMatchOutcome = externalTruthTable.HasNoMatchOutcome;
            rule.GetDataOverrideStep().InputMapping = externalTruthTable.GetDataOverrideStep().InputMapping;

            // One entry per row of data to write into the new table.
            List<RuleEditStructureList> RuleEditStructureList = ExternalTruthTableHelper.CreateRuleStructure(externalTruthTable, headers);

            RuleStep rowParent = TruthTableHelper.GetRowsParentStep(rule);
            RuleStep[] rowDataSteps = rule.GetStepsByParentId(rowParent.Id)?.ToArray();

            if (rowDataSteps != null)
            {
                // Remove All rule data rows that will not be needed.
                for (int i = 1; i < rowDataSteps.Length; i++)
                {
                    if (rowDataSteps[i].Id != rowParent.Id)
                    {
                        rule.RemoveStep(rowDataSteps[i]);
                    }
                }

                if (RuleEditStructureList.Count > 0)
                {
                    // Update existing rule data row with first row in the retrieved data.
                    rowDataSteps = rule.GetStepsByParentId(rowParent.Id).ToArray();
                    RuleEditStructureList data = RuleEditStructureList.First();
                    if (rowDataSteps.Any() && data != null)
                    {
                        TruthTableHelper.UpdateRow(rule, rowParent, rowDataSteps[0].Id, data.ColumnData);
                    }
                    // The first data entry was written into the kept row. It is taken out of the
                    // list so the loop below does not add it a second time.
                    RuleEditStructureList.Remove(data);
                }
            }

            // When no existing rows were found, every data entry becomes a new row here.
            foreach (RuleEditStructureList data in RuleEditStructureList)
            {
                // Create all rule data rows.
                RuleStep ruleStep = TruthTableHelper.AddRow(rule, rowParent);
                TruthTableHelper.UpdateRow(rule, ruleStep, data.ColumnData);
            }

            // Saving stores the edited rule; CancelEdit then closes the session that is no longer
            // needed.
            TruthTableService.Instance.SaveRule(user, editSession.RuleSessionId);
            TruthTableService.Instance.CancelEdit(user, editSession.RuleSessionId);

            return ruleId;
        }
    }
}
