/*
 * Static helpers that edit a rule table: a Rule whose columns are RuleTableHeaders and whose rows
 * are all-group steps under the rows parent step, with each cell step tied to its column by an id
 * of the form headerId + "." + suffix. Header edits build a new RuleTableHeaders array or swap
 * entries in place, row edits insert all-group steps into rule.Steps, and cell edits create, find
 * or remove steps by that id prefix. ConvertFromTruthTable copies a truth table registration,
 * strips disabled steps, folds constant-false EVALUATES_TRUE inputs into EvaluateWithNot, switches
 * the behavior, builds headers from step anchors and saves. Other helpers rebuild headers from the
 * rule's inputs and format a header's anchor value for display.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Edit
{
    public static class RuleTableHelper
    {
        /// <summary>
        /// Used only for the conversion warning in ConvertFromTruthTable; the lower-case log below
        /// is the one GetResolvedAnchorValue writes exceptions to.
        /// </summary>
        private static Log Log = new Log("RuleTableHelper");
        internal static Log log = new Log("RuleTable");

        /// <summary>
        /// Swaps the header with its left neighbour inside the existing array, e.g. [A,B,C] with C
        /// moved gives [A,C,B]; the first header is left as it is.
        /// </summary>
        internal static void MoveHeaderToLeft(Rule rule, string headerId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            // The list copy is only for FindIndex; the swap below writes into
            // rule.RuleTableHeaders itself.
            var currentIndex = rule.RuleTableHeaders.ToList().FindIndex(header => header.Id == headerId);
            if (currentIndex == -1)
            {
                throw new InvalidOperationException("Header is not found by provided id.");
            }
            if (currentIndex == 0)
            {
                return;
            }

            (rule.RuleTableHeaders[currentIndex - 1], rule.RuleTableHeaders[currentIndex]) =
                (rule.RuleTableHeaders[currentIndex], rule.RuleTableHeaders[currentIndex - 1]);
        }

        /// <summary>
        /// Mirror of MoveHeaderToLeft: [A,B,C] with A moved gives [B,A,C], and the last header is
        /// left unchanged.
        /// </summary>
        internal static void MoveHeaderToRight(Rule rule, string headerId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            var currentIndex = rule.RuleTableHeaders.ToList().FindIndex(header => header.Id == headerId);
            if (currentIndex == -1)
            {
                throw new InvalidOperationException("Header is not found by provided id.");
            }

            if (currentIndex == rule.RuleTableHeaders.Length - 1)
            {
                return;
            }

            (rule.RuleTableHeaders[currentIndex + 1], rule.RuleTableHeaders[currentIndex]) =
                (rule.RuleTableHeaders[currentIndex], rule.RuleTableHeaders[currentIndex + 1]);
        }

        /// <summary>
        /// Inserts a fresh header at headerPosition, or appends it when none is given (three
        /// headers and null gives index 3), then marks the rule changed. A position below 0 or
        /// above the header count makes List.Insert throw ArgumentOutOfRangeException. The returned
        /// id is the prefix later cell steps of this column must carry.
        /// </summary>
        public static string AddHeader(Rule rule, int? headerPosition = null)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            // Generate new rule table header.
            var header = new RuleTableHeader(rule);

            // Set new headers.
            rule.RuleTableHeaders = rule.RuleTableHeaders
                .ToList()
                .Also(list => list.Insert(headerPosition ?? rule.RuleTableHeaders.Length, header))
                .ToArray();
            rule.SetChanged();
            return header.Id;
        }

        /// <summary>
        /// Inserts at the found header's own index, pushing it right: [A,B] before B gives
        /// [A,new,B].
        /// </summary>
        internal static string AddHeaderBefore(Rule rule, string beforeHeaderId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.", nameof(rule));
            }

            var currentIndex = rule.RuleTableHeaders.ToList().FindIndex(item => item.Id == beforeHeaderId);
            if (currentIndex == -1)
            {
                throw new ArgumentException("Header is not found by provided id.");
            }

            return AddHeader(rule, currentIndex);
        }

        /// <summary>
        /// Inserts one past the found header, so after the last header the new one is appended:
        /// [A,B] after B gives [A,B,new].
        /// </summary>
        internal static string AddHeaderAfter(Rule rule, string afterHeaderId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.", nameof(rule));
            }

            var currentIndex = rule.RuleTableHeaders.ToList().FindIndex(item => item.Id == afterHeaderId);
            if (currentIndex == -1)
            {
                throw new ArgumentException("Header is not found by provided id.");
            }

            return AddHeader(rule, currentIndex + 1);
        }

        /// <summary>
        /// Gives each cell step (a step whose parent is a row) a column: steps are grouped by
        /// converter flow id or by select-value data path, the first step of a group creates a
        /// header, later ones reuse it, and each step's id gets the header id and "." prepended so
        /// GetStepsForHeader finds it. The header array is reassigned inside the loop, so a header
        /// created for one step is visible to the next. Steps with any other mapping type get no
        /// header and keep their id.
        /// </summary>
        private static void FillHeadersFromSteps(Rule rule)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            var rows = rule.GetRows();
            // A null Steps array counts as empty; steps nested deeper than directly inside a row
            // are not matched.
            var allgroupSteps = (rule.Steps ?? Array.Empty<RuleStep>()).Where(s => s != null && rows.Any(r => r.Id == s.ParentGroupId));

            foreach (var step in allgroupSteps)
            {
                RuleTableHeader newHeader = null;
                var anchorMapping = step.AnchorDataMapping;
                if (anchorMapping is RunConverterInputMapping converterInputMapping)
                {
                    var existingHeader = rule.RuleTableHeaders.FirstOrDefault(h =>
                        h.AnchorDataMapping is RunConverterInputMapping headerMapping && headerMapping.ConverterFlowId == converterInputMapping.ConverterFlowId);
                    if (existingHeader == null)
                    {
                        newHeader = new RuleTableHeader(rule)
                        {
                            AnchorDataMapping = converterInputMapping,
                        };
                    }
                    else
                    {
                        step.Id = existingHeader.Id + "." + step.Id;
                    }
                }
                else if (anchorMapping is SelectValueInputMapping inputMapping)
                {
                    var existingHeader = rule.RuleTableHeaders.FirstOrDefault(h =>
                       h.AnchorDataMapping is SelectValueInputMapping headerMapping && headerMapping.DataPath == inputMapping.DataPath);
                    if (existingHeader == null)
                    {
                        newHeader = new RuleTableHeader(rule) { AnchorDataMapping = inputMapping };
                    }
                    else
                    {
                        step.Id = existingHeader.Id + "." + step.Id;
                    }
                }

                if (newHeader != null)
                {
                    step.Id = newHeader.Id + "." + step.Id;
                    var headers = new List<RuleTableHeader>(rule.RuleTableHeaders);
                    // A lone header with no anchor mapping is an empty placeholder column, so it
                    // is replaced rather than kept next to the first real column.
                    if (headers.Count == 1 && headers[0].AnchorDataMapping == null)
                    {
                        headers[0] = newHeader;
                    }
                    else
                    {
                        headers.Add(newHeader);
                    }
                    rule.RuleTableHeaders = headers.ToArray();
                }
            }
        }

        /// <summary>
        /// Appends a new all-group step as a row under the rows parent step; the returned step is
        /// the rowStep that AddRuleInCell expects.
        /// </summary>
        public static RuleStep AddRow(Rule rule)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            // Get Rows parent step.
            RuleStep rowsParentAllGroup = rule.GetRowsParentStep();

            // Generate new All group.
            var newAllStep = new RuleStep(new AllGroupStep())
            {
                ParentGroupId = rowsParentAllGroup.Id
            };

            // Add step to the Rule.
            rule.AddStep(newAllStep);
            return newAllStep;
        }

        internal static RuleStep AddRowBefore(Rule rule, string beforeRowId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            // The index is the row's position in the whole rule.Steps array, not among rows only,
            // and it is passed to AddStep as a Steps position.
            int currentRowIndex = rule.Steps.ToList().FindIndex(step => step.Id == beforeRowId && step.IsRow());
            if (currentRowIndex == -1)
            {
                throw new ArgumentException("Row is not found by provided id.");
            }
            // Get Rows parent step.
            RuleStep rowsParentAllGroup = rule.GetRowsParentStep();

            // Generate new All group.
            var newAllStep = new RuleStep(new AllGroupStep())
            {
                ParentGroupId = rowsParentAllGroup.Id
            };

            // Inserting at the row's own index places the new row just before it in Steps order.
            rule.AddStep(newAllStep, currentRowIndex);
            return newAllStep;
        }

        internal static RuleStep AddRowAfter(Rule rule, string afterRowId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            int currentRowIndex = rule.Steps.ToList().FindIndex(step => step.Id == afterRowId && step.IsRow());
            if (currentRowIndex == -1)
            {
                throw new ArgumentException("Row is not found by provided id.");
            }
            // Get Rows parent step.
            RuleStep rowsParentAllGroup = rule.GetRowsParentStep();

            // Generate new All group.
            var newAllStep = new RuleStep(new AllGroupStep())
            {
                ParentGroupId = rowsParentAllGroup.Id
            };

            // One past the found row's index, so the new row follows it directly in Steps order.
            rule.AddStep(newAllStep, currentRowIndex + 1);
            return newAllStep;
        }

        /// <summary>
        /// Resolves the row by id and delegates; a missing step throws here, while a step that is
        /// not an all-group is rejected in AddRuleInCell.
        /// </summary>
        public static RuleStep AddRuleStep(Rule rule, string headerId, string rowId, IRuleStep wrappedStep = null)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            if (string.IsNullOrWhiteSpace(rowId))
            {
                throw new ArgumentException("RowId cannot be Null or Empty");
            }

            var rowStep = rule.GetStepById(rowId);

            if (rowStep == null)
            {
                throw new System.InvalidOperationException("ALL group step not found.");
            }

            return AddRuleInCell(rule, headerId, rowStep, wrappedStep);
        }

        /// <summary>
        /// Creates an empty cell step in the given row and column with id headerId + "." + a new
        /// GUID (header "h1" gives "h1.&lt;guid&gt;"). For a converter column, the anchor data is
        /// the first output of the first outcome of the converter flow, loaded with a system user
        /// context. The header's mapping is cloned so each cell owns its copy.
        /// </summary>
        public static RuleStep AddRuleInCell(Rule rule, string headerId, RuleStep rowStep, IRuleStep wrappedStep = null)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            if (string.IsNullOrWhiteSpace(headerId))
            {
                throw new ArgumentException("HeaderId cannot be Null or Empty");
            }

            if (rowStep == null)
            {
                throw new ArgumentException(nameof(rowStep));
            }

            if (rowStep.StepType != RuleStepType.AllGroup)
            {
                throw new InvalidOperationException("You can only add rule steps to ALL groups.");
            }

            // Get Header.
            var currentHeader = rule.RuleTableHeaders.FirstOrDefault(s => s.Id == headerId);

            if (currentHeader == null)
            {
                throw new System.InvalidOperationException("Rule Table Header is not found by id: " + headerId);
            }

            var headerStepId = headerId + "." + System.Guid.NewGuid();

            var newRuleStep = new RuleStep
            {
                ParentGroupId = rowStep.Id,
                Id = headerStepId,
            };

            // The step is added first and its anchor fields are then set on the same object.
            rule.AddStep(newRuleStep);

            if (currentHeader.AnchorDataMapping is RunConverterInputMapping m)
            {
                var flowData = !string.IsNullOrWhiteSpace(m.ConverterFlowId)
                    ? ConfigurationStorageService.GetInternal(new SystemUserContext(), m.ConverterFlowId, false)
                    : null;
                // Only a blank converter id or a missing flow gives null; a loaded flow must have
                // at least one outcome with at least one output, or the [0] index throws.
                var outputData = flowData?.OutcomeData[0].OutputData[0];
                newRuleStep.AnchorData = outputData == null ? null : ObjectGraphSerializer.Clone(outputData);
            }

            newRuleStep.AnchorDataMapping = currentHeader.AnchorDataMapping == null ? null : ObjectGraphSerializer.Clone(currentHeader.AnchorDataMapping);
            // Without a wrappedStep the cell keeps whatever the parameterless RuleStep constructor
            // gave it.
            if (wrappedStep != null)
            {
                newRuleStep.WrappedStep = wrappedStep;
            }

            return newRuleStep;
        }

        /// <summary>
        /// Looks the step up by id and hands it to Rule.RemoveStep; what happens to its child steps
        /// is decided there.
        /// </summary>
        public static void RemoveStep(Rule rule, string ruleStepId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }

            if (string.IsNullOrWhiteSpace(ruleStepId))
            {
                throw new ArgumentException("RuleStepId cannot be Null or Empty");
            }

            var ruleStep = rule.GetStepById(ruleStepId);

            if (ruleStep == null)
            {
                throw new InvalidOperationException("Removable Step not found.");
            }

            rule.RemoveStep(ruleStep);
        }

        /// <summary>
        /// Builds a new rule table registration from a truth table; the source registration is only
        /// read and copied.
        /// </summary>
        public static ElementRegistration ConvertFromTruthTable(string truthTableId, string ruleTableName)
        {
            var rule = RuleEngine.LoadRuleByID(truthTableId, false, false, false);
            if (rule == null)
            {
                throw new InvalidOperationException("Truth Table not found.");
            }

            // Rejects sources that are not truth tables, are external data rules, or are already
            // rule tables.
            if (!rule.IsTruthTable || rule.IsExternalDataRule() || rule.IsRuleTable())
            {
                throw new InvalidOperationException("Source is not Truth Table.");
            }

            // Initialize Rule Table as copy of selected Truth Table.
            var ruleTable = ElementRegistrationUtils.Copy(truthTableId, null, ruleTableName, null);
            if (ruleTable == null)
            {
                throw new InvalidOperationException($"Failed to make a copy of TruthTable: {truthTableId}");
            }
            // RuleTable is appended, so the copied element attributes are kept.
            ruleTable.ElementAttribute = ruleTable.ElementAttribute.Concat(new[] { ElementType.RuleTable }).ToArray();

            // Get Rule Object.
            var newRule = ruleTable.GetObject<Rule>(true);

            // Remove disabled rules from steps.
            var disabledSteps = newRule.Steps.Where(item => item.IsDisabled).ToArray();
            foreach (var step in disabledSteps)
            {
                newRule.RemoveStep(step);
            }

            // Fold constant false EvaluatesTrue mappings into EvaluateWithNot.
            foreach (var step in newRule.Steps.Where(step => step.StepType == RuleStepType.Step))
            {
                // Only the first input mapping is checked, and only when its input is
                // EVALUATES_TRUE. A constant false flips EvaluateWithNot (false becomes true), a
                // constant true or a non-bool constant leaves the step unchanged, and any other
                // mapping type is just logged. The mapping itself stays on the step.
                var evaluatesTrueMappingList = FlowUtilities.GetMappingsForInputs(step.InputData, step.InputMapping).Select(input => input.Item2);
                if (evaluatesTrueMappingList.Any() && evaluatesTrueMappingList.FirstOrDefault().InputDataName == RuleStep.EVALUATES_TRUE)
                {
                    var evaluatesTrueMapping = evaluatesTrueMappingList.FirstOrDefault();
                    if (evaluatesTrueMapping is ConstantInputMapping constantInputMapping)
                    {
                        if (constantInputMapping.Value is bool evaluatesTrueBoolValue)
                        {
                            if (!evaluatesTrueBoolValue) step.EvaluateWithNot = !step.EvaluateWithNot;
                        }
                    }
                    else
                    {
                        Log.Warn(RuleStep.EVALUATES_TRUE + " mapping of " + evaluatesTrueMapping.GetType().FullName + " type cannot be handled during convertion TruthTable to RuleTable");
                    }
                }
            }

            // Change Rule Behavior.
            newRule.SetRuleBehaviorType(typeof(RuleTableBehavior));

            // Create a Header for every step and add step to header.
            FillHeadersFromSteps(newRule);

            // Save Rule Table.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), ruleTable,
                ObjectGraphSerializer.Serialize(newRule));

            return ruleTable;
        }

        /// <summary>
        /// Matching is a plain string prefix on step ids, relying on cell ids being built as
        /// headerId + "." + suffix. The result is lazy, so it reflects Steps at enumeration time.
        /// </summary>
        public static IEnumerable<RuleStep> GetStepsForHeader(Rule rule, string headerId)
        {
            return rule.Steps.Where(s => s.Id.StartsWith(headerId));
        }

        /// <summary>
        /// Pushes a header's current anchor mapping into all of its cells. A converter column
        /// refreshes both anchor data and mapping; a select-value column only replaces the mapping
        /// and leaves anchor data as it was. A header with no mapping or another mapping type
        /// changes nothing.
        /// </summary>
        internal static void UpdateStepMappings(Rule rule, RuleTableHeader header)
        {
            var ruleSteps = GetStepsForHeader(rule, header.Id);

            if (header.AnchorDataMapping is RunConverterInputMapping converterInputMapping)
            {
                var dataDescription = !string.IsNullOrWhiteSpace(converterInputMapping.ConverterFlowId)
                    ? RuleUtilities.GetConverterAnchorOutput(converterInputMapping.ConverterFlowId)
                    : null;

                foreach (var step in ruleSteps)
                {
                    // Each step gets its own clone, so later edits to one cell do not reach the
                    // others.
                    step.AnchorData = dataDescription == null ? null : ObjectGraphSerializer.Clone(dataDescription);
                    step.AnchorDataMapping = converterInputMapping == null ? null : ObjectGraphSerializer.Clone(converterInputMapping);
                }
            }
            else if (header.AnchorDataMapping is SelectValueInputMapping dataMapping)
            {
                foreach (var step in ruleSteps)
                {
                    step.AnchorDataMapping = ObjectGraphSerializer.Clone(dataMapping);
                }
            }
        }

        /// <summary>
        /// Removes the header and then every step whose id starts with its id, i.e. all cells in
        /// that column, and marks the rule changed.
        /// </summary>
        public static void DeleteHeader(Rule rule, string headerId)
        {
            if (rule == null)
            {
                throw new ArgumentException("Rule cannot be Null.");
            }
            if (string.IsNullOrWhiteSpace(headerId))
            {
                throw new ArgumentException("HeaderId cannot be Null or Empty");
            }
            if (rule.RuleTableHeaders.FirstOrDefault(s => s.Id == headerId) == null)
            {
                throw new InvalidOperationException("Header not found.");
            }

            rule.RuleTableHeaders = rule.RuleTableHeaders.Where(s => s.Id != headerId).ToArray();

            // Snapshotted with ToArray because RemoveStep changes rule.Steps during the loop.
            var headerSteps = rule.Steps.Where(s => s.Id.StartsWith(headerId)).ToArray();
            for (int i = 0; i < headerSteps.Length; i++)
            {
                rule.RemoveStep(headerSteps[i]);
            }
            rule.SetChanged();
        }

        /// <summary>
        /// Makes sure each rule input has a select-value header whose DataPath equals the input
        /// name. With no inputs nothing changes. Existing headers get a freshly built mapping, and
        /// missing ones are appended: with inputs [Age, Country] and one "Age" header, that header
        /// is refreshed and a "Country" header is added. Headers matching no input are kept, and
        /// cell mappings are not touched here.
        /// </summary>
        internal static void SyncHeadersWithInputData(Rule rule)
        {
            if (rule == null)
            {
                throw new ArgumentNullException(nameof(rule));
            }
            if (rule.InputData == null || rule.InputData.Length == 0)
            {
                return;
            }

            // The empty placeholder column is deleted first, together with any cells under it, so
            // the input columns do not sit beside it.
            if (rule.RuleTableHeaders.Length == 1 && rule.RuleTableHeaders[0].AnchorDataMapping == null)
            {
                DeleteHeader(rule, rule.RuleTableHeaders[0].Id);
            }

            foreach (var input in rule.InputData)
            {
                var header = rule.RuleTableHeaders.FirstOrDefault(header => header.AnchorDataMapping is SelectValueInputMapping mapping && mapping.DataPath != null && mapping.DataPath.Equals(input.Name));
                if (header != null)
                {
                    header.AnchorDataMapping = new SelectValueInputMapping(input, "AnchorData");
                }
                else
                {
                    var newHeader = new RuleTableHeader(rule){AnchorDataMapping = new SelectValueInputMapping(input, "AnchorData")};
                    // The array is replaced rather than mutated, so the new header is seen by the
                    // next iteration's lookup.
                    rule.RuleTableHeaders = rule.RuleTableHeaders.Add(newHeader);
                }
            }
        }

        /// <summary>
        /// Returns "" when the header, its mapping or its anchor data is missing, or when resolving
        /// throws (the exception is logged). It returns null when a select-value mapping reports no
        /// value, and otherwise the mapping resolved against stateData and formatted as text.
        /// defaultValue only reaches the formatter; the early exits never return it.
        /// </summary>
        internal static string GetResolvedAnchorValue(RuleTableHeader header, FlowStateData stateData, string defaultValue = "")
        {
            try
            {
                if (header == null || header.AnchorDataMapping == null || header.GetAnchorData() == null)
                {
                    return "";
                }
                if (header.AnchorDataMapping is SelectValueInputMapping m && !m.HasValue())
                {
                    return null;
                }
                var retObject = MappingUtility.GetInputMappingValue(stateData, header, header.GetAnchorData(), header.AnchorDataMapping);
                return DisplayTextUtils.GetTextForValue(retObject, defaultValue);
            }
            catch (Exception e)
            {
                log.Exception(e, "Error getting display value");
                return "";
            }
        }

    }
}
