/*
 * Exposes truth-table authoring, inspection and execution as a registered service whose single
 * instance comes from the shared service holder. Editing calls take an edit session id from
 * StartEditSession, fetch the in-session Rule flow and change it in place. SaveRule persists those
 * changes and CancelEdit drops them. In that flow the root step has a group child of type
 * AnyGroup, whose AllGroup children are the table rows, and each row's Step children are its cells
 * in column order; most editing methods throw InvalidOperationException when that group is
 * missing. RunRule, RunSampleSet and GetRuleParameters instead load the stored rule by id, so they
 * see only saved content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.RuleExternalData;
using TorveNor.Design.Flow.Service.Debugging.Samples;

namespace TorveNor.Design.Flow.Service.TruthTable
{
    [RegisterUser]
    [AutoRegisterService("TruthTableService", typeof(ITruthTableService))]
    public class TruthTableService : ITruthTableService
    {
        /// <summary>
        /// Shared by every instance; used for debug tracing of saves and row updates.
        /// </summary>
        static Log LOG = new Log("Truth Table Service");

        /// <summary>
        /// Resolves the service through ServicesHolder, passing a factory that creates a
        /// TruthTableService for the holder to use when it needs one.
        /// </summary>
        public static ITruthTableService Instance
        {
            get
            {
                return ServicesHolder.GetService<ITruthTableService>(() => new TruthTableService());
            }
        }

        /// <summary>
        /// Lists every registered rule-engine extension that can become a truth-table column;
        /// AddRule takes one of the returned RuleId values.
        /// </summary>
        public RuleExtension[] GetRules(AbstractUserContext context)
        {
            // Server-side filter on the behavior_type column, matching the in-memory predicate
            // given to the cache below.
            WhereCondition[] where = new WhereCondition[]
            {
                new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(RuleEngineExtensionRuleBehavior).FullName)
            };

            // AnchorData is the extension's input with the lowest SortIndex, or null when it has
            // none; for inputs with SortIndex 2 and 0 the one with 0 is picked. Missing InputData
            // is treated as an empty array.
            return EntityCache<ElementRegistration>.GetCache("DataMatchRules", w => w.BehaviorType == typeof(RuleEngineExtensionRuleBehavior).FullName, where).AllEntities.Select(e => new RuleExtension()
            {
                RuleId = e.ComponentRegistrationId,
                RuleName = e.EntityName,
                AnchorData = (e.InputData ?? new DataDescription[0]).OrderBy(d => d.SortIndex).FirstOrDefault()
            }).ToArray();
        }

        /// <summary>
        /// Builds the same projection as GetRules from the same cache, narrowed to one
        /// ComponentRegistrationId; returns null when no extension has that id, which AddRule turns
        /// into an ArgumentException.
        /// </summary>
        private static RuleExtension GetRuleExtension(string id)
        {
            WhereCondition[] where = new WhereCondition[]
            {
                new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(RuleEngineExtensionRuleBehavior).FullName)
            };

            return EntityCache<ElementRegistration>.GetCache("DataMatchRules", w => w.BehaviorType == typeof(RuleEngineExtensionRuleBehavior).FullName, where).AllEntities.Where(e => e.ComponentRegistrationId == id).Select(e => new RuleExtension()
            {
                RuleId = e.ComponentRegistrationId,
                RuleName = e.EntityName,
                AnchorData = (e.InputData ?? new DataDescription[0]).OrderBy(d => d.SortIndex).FirstOrDefault()
            }).FirstOrDefault();
        }

        /// <summary>
        /// Creates a new instance (a new rule flow) of a truth table.
        /// </summary>
        /// <param name="context">User making request.</param>
        /// <param name="folderId">Folder to create the rule in.</param>
        /// <param name="name">Name of the new rule.</param>
        /// <returns>String Id of the new rule.</returns>
        public string CreateTruthTable(AbstractUserContext context, string folderId, string name)
        {
            // Creation is handed to the configuration storage service; the returned id is what
            // StartEditSession, DeleteTruthTable and RunRule expect.
            return ConfigurationStorageService.Instance.CreateTruthTable(context, folderId, name);
        }

        /// <summary>
        /// Starts an editing session with a truth table so it can be modified.
        /// </summary>
        /// <param name="context">User making the request</param>
        /// <param name="ruleId">ID of the Rule (truth table) to edit</param>
        /// <returns>String Edit Session ID that can be passed to other methods to modify the truth table.</returns>
        public string StartEditSession(AbstractUserContext context, string ruleId)
        {
            // The returned RuleSessionId is the editSessionId every editing method here uses to
            // find the in-session flow.
            return RuleEditService.Instance.OpenRuleForEditing(context, ruleId).RuleSessionId;
        }

        /// <summary>
        /// Deletes a truth table.
        /// </summary>
        /// <param name="context">User making the request.</param>
        /// <param name="ruleId">Id of the truth table (rule).</param>
        public void DeleteTruthTable(AbstractUserContext context, string ruleId)
        {
            ConfigurationStorageService.Instance.Delete(context, ruleId);
        }

        /// <summary>
        /// Saves a rule to the storage area.
        /// </summary>
        /// <param name="context">User making the request.</param>
        /// <param name="editSessionId">Edit session Id the rule is loaded in.</param>
        public void SaveRule(AbstractUserContext context, string editSessionId)
        {
            LOG.Debug("Saving truth table from the API service.");
            
            // Persists the flow held by the session; edits made through the other methods stay
            // only in the session until this is called.
            RuleEditService.Instance.SaveRule(context, editSessionId);
        }

        /// <summary>
        /// Cancels the edit of a truth table and closes the edit session.
        /// </summary>
        /// <param name="context">User making the request.</param>
        /// <param name="editSessionId">Current edit session Id of the truth table.</param>
        public void CancelEdit(AbstractUserContext context, string editSessionId)
        {
            RuleEditService.Instance.CancelRuleEdit(context, editSessionId);
        }

        /// <summary>
        /// Creates a new truth table row from the provided information.
        /// </summary>
        /// <param name="context">User making the request.</param>
        /// <param name="editSessionId">Edit session Id the truth table is loaded in.</param>
        /// <param name="data">Array of information for the row.</param>
        /// <returns>Unique ID of the new row.</returns>
        public string CreateRuleRow(AbstractUserContext context, string editSessionId, RuleEditStructure[] data)
        {
            // The flow is read before and after the row is added, so rows created by
            // AddTruthTableRow are visible through the same object.
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);
            RuleStep rootStep = flow.GetRootStep();
            // The first AnyGroup child of the root is the container for all rows; every row lookup
            // starts here.
            RuleStep parentGroup = flow.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

            if (parentGroup == null)
            {
                throw new InvalidOperationException("Invalid truth table structure.");
            }

            // Snapshot of the existing row ids, taken before adding so the new row can be told
            // apart from them afterwards.
            RuleStep[] rows = flow.GetStepsByParentId(parentGroup.Id, RuleStepType.AllGroup).ToArray();

            // The row is created by the edit service under the root step; its id is not returned,
            // so it is found by comparing against the snapshot.
            RuleEditService.Instance.AddTruthTableRow(context, editSessionId, rootStep.Id);

            // Keeps only rows whose id was not in the snapshot; for 3 rows before and 4 after,
            // exactly the fourth remains.
            RuleStep[] allRows = flow.GetStepsByParentId(parentGroup.Id, RuleStepType.AllGroup).Where(r => r != null && !rows.Any(rr => rr.Id == r.Id)).ToArray();

            // Anything other than one new row means the add did not behave as expected, so the
            // method stops before writing cell data.
            if (allRows == null || allRows.Length != 1)
            {
                throw new InvalidOperationException("Invalid truth table structure. Adding a row failed.");
            }

            string newRowId = allRows[0].Id;

            // The new row's cells are filled through the same path as an edit of an existing row.
            UpdateRuleRow(context, editSessionId, newRowId, data);

            return newRowId;
        }

        /// <summary>
        /// Gets all of the rows for a truth table.
        /// </summary>
        /// <param name="context">User making the request.</param>
        /// <param name="editSessionId">Edit session Id the truth table is loaded in.</param>
        public RuleRowStructure[] GetRuleRows(AbstractUserContext context, string editSessionId)
        {
            // Every AllGroup child of the row container becomes one entry, in the order the flow
            // returns them.
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);
            RuleStep rootStep = flow.GetRootStep();
            RuleStep parentGroup = flow.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

            if (parentGroup == null)
            {
                throw new InvalidOperationException("Invalid truth table structure.");
            }

            List<RuleRowStructure> retList = new List<RuleRowStructure>();

            foreach (RuleStep step in flow.GetStepsByParentId(parentGroup.Id, RuleStepType.AllGroup))
            {
                RuleRowStructure currRow = new RuleRowStructure()
                {
                    RuleDataId = step.Id,
                    RuleData = GetRuleRow(flow, step)
                };

                retList.Add(currRow);
            }

            return retList.ToArray();
        }

        /// <summary>
        /// Delete just one row.
        /// </summary>
        /// <param name="context">User making the request.</param>
        public void DeleteRuleRow(AbstractUserContext context, string editSessionId, string ruleDataId)
        {
            // A row is an ordinary step to the edit service, so removing it by id removes the
            // whole row.
            RuleEditService.Instance.RemoveStep(context, editSessionId, ruleDataId);
        }

        /// <summary>
        /// Gets a single rule row by id.
        /// </summary>
        /// <param name="context">User making the request.</param>
        /// <param name="editSessionId">Edit session Id the truth table is loaded in.</param>
        /// <param name="ruleDataId">Id of the row requested.</param>
        public RuleStructure[] GetRuleRow(AbstractUserContext context, string editSessionId, string ruleDataId)
        {
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);
            RuleStep rootStep = flow.GetRootStep();
            RuleStep parentGroup = flow.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

            if (parentGroup == null)
            {
                throw new InvalidOperationException("Invalid truth table structure.");
            }

            // Only AllGroup children of the row container count, so passing the id of a cell or of
            // another step gives "row not found".
            RuleStep row = flow.GetStepsByParentId(parentGroup.Id, RuleStepType.AllGroup).FirstOrDefault(r => r.Id == ruleDataId);

            if (row == null)
            {
                throw new InvalidOperationException("Truth table row not found.");
            }

            return GetRuleRow(flow, row);
        }

        /// <summary>
        /// Turns one row into an array of cells, one per Step child in column order, followed by a
        /// final RESULT cell that carries the row's output values.
        /// </summary>
        private static RuleStructure[] GetRuleRow(Rule rule, RuleStep row)
        {
            // The helper's pairs map column id to position; inverting them gives position to
            // column id. This relies on every row sharing the first row's column layout, since
            // each cell's position must have an entry here.
            IDictionary<int, string> columns = TruthTableHelper.GetFirstRowIdToIndex(rule).ToDictionary(p => p.Value, p => p.Key);

            // Position of the current cell; it is advanced for every step, including cells left
            // without values.
            int index = 0;

            List<RuleStructure> list = new List<RuleStructure>();
            foreach (RuleStep step in rule.GetStepsByParentId(row.Id, RuleStepType.Step))
            {
                RuleStructure newCell = new RuleStructure();
                newCell.ColumnId = columns[index];
                newCell.ColumnIndex = index;

                // Values are filled only when the cell has both a wrapped step and anchor data;
                // otherwise the cell keeps its column id and index with no names or values.
                if (step.WrappedStep != null && step.AnchorData != null)
                {
                    var displayData = step.DisplayData;
                    newCell.AnchorDataName = displayData.AnchorInfo;
                    newCell.VerbInfo = displayData.VerbInfo;
                    // Each declared input of the cell's step yields one pair. A constant mapping
                    // gives its stored value, any other mapping its ToString text, and an input
                    // with no mapping gives null.
                    var mappings = step.InputMapping ?? new IInputMapping[0];
                    var values = new List<DataPair>();
                    foreach (var input in (step.InputData ?? new DataDescription[0]).Where(i => i != null))
                    {
                        var map = mappings.FirstOrDefault(m => m.InputDataName == input.Name);
                        object value = null;
                        if (map is ConstantInputMapping)
                        {
                            value = ((ConstantInputMapping)map).Value;
                        }
                        else if(map != null)
                        {
                            value = map.ToString();
                        }

                        values.Add(new DataPair(input.Name, value));
                    }
                    newCell.Values = values.ToArray();
                }

                index++;

                list.Add(newCell);
            }

            // Add the last bit for output.            
            {
                var newCell = new RuleStructure();
                newCell.ColumnId = "RESULT";
                newCell.ColumnIndex = -1;
                newCell.AnchorDataName = string.Empty;
                newCell.VerbInfo = "OUTPUT";
                // build data values in output.
                var mappings = row.InputMapping ?? new IInputMapping[0];
                var values = new List<DataPair>();
                // With multiple outcomes, each defined output name N is looked up as the mapping
                // "Specified N"; an output called Score reads mapping "Specified Score" and is
                // reported under the name Score.
                if (rule.IsMultiOutcomes)
                {
                    foreach (var input in rule.DefinedOutputDataDescriptions ?? new DataDescription[0])
                    {
                        var map = mappings.Where(m => m != null).FirstOrDefault(m => m.InputDataName == $"Specified {input.Name}");
                        object value = null;
                        if (map is ConstantInputMapping)
                        {
                            value = ((ConstantInputMapping)map).Value;
                        }
                        else if (map != null)
                        {
                            value = map.ToString();
                        }

                        values.Add(new DataPair(input.Name, value));
                    }
                }
                else if(row.OverrideOutputValue)
                {
                    var map = mappings.Where(m => m != null).FirstOrDefault(m => m.InputDataName == "Specified Outcome Data");
                    object value = null;
                    if (map is ConstantInputMapping)
                    {
                        value = ((ConstantInputMapping)map).Value;
                    }
                    else if (map != null)
                    {
                        value = map.ToString();
                    }

                    values.Add(new DataPair("Specified Outcome Data", value));
                }
                newCell.Values = values.ToArray();

                list.Add(newCell);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Updates row data in a truth table.
        /// </summary>
        public void UpdateRuleRowField(AbstractUserContext context, string editSessionId, string ruleDataId, RuleEditStructure data)
        {
            // Wraps the single field in a one-element array so both update paths share
            // UpdateRuleRow.
            UpdateRuleRow(context, editSessionId, ruleDataId, new RuleEditStructure[] { data });
        }

        /// <summary>
        /// Locates the row container and lets TruthTableHelper.UpdateRow apply the cell data to the
        /// row with id ruleDataId; CreateRuleRow also uses this to fill a freshly added row.
        /// </summary>
        public void UpdateRuleRow(AbstractUserContext context, string editSessionId, string ruleDataId, RuleEditStructure[] data)
        {
            LOG.Debug("Updating a row in the truth table.");

            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);
            RuleStep rootStep = flow.GetRootStep();
            RuleStep parentGroup = flow.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

            if (parentGroup == null)
            {
                throw new InvalidOperationException("Invalid truth table structure.");
            }

            TruthTableHelper.UpdateRow(flow, parentGroup, ruleDataId, data);
        }

        /// <summary>
        /// Adds a new rule to a truth table.
        /// </summary>
        /// <param name="context">User making the request.</param>
        /// <param name="name">Name of the rule.</param>
        /// <param name="editSessionId">Edit session Id the truth table is loaded in.</param>
        /// <param name="ruleId">Id of the rule itself (the value from GetRules()).</param>
        /// <param name="evaluateAsNot">Columns create new rule instances and lets a user set if the rule should be evaluated with the <see cref="RuleStep.EvaluateWithNot"/> property.</param>
        public void AddRule(AbstractUserContext context, string name, string editSessionId, string ruleId, bool evaluateAsNot)
        {
            // Resolves the extension first, so an unknown ruleId fails before the flow is touched.
            RuleExtension info = GetRuleExtension(ruleId);

            if (info == null)
            {
                throw new ArgumentException("Rule Engine Extension '" + ruleId + "' not found.", "ruleId");
            }

            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);

            // Checks to see if an input with the name already exists on the rule
            FlowInputDataDescription input = (flow.Input ?? new FlowInputDataDescription[0]).FirstOrDefault(d => d != null && d.Name == name);

            if (input == null)
            {
                // Creates a new input if it does not exist.
                List<FlowInputDataDescription> newInputs = new List<FlowInputDataDescription>(flow.Input ?? new FlowInputDataDescription[0]);
                // The new input copies list-ness and type from the extension's anchor data.
                newInputs.Add(new FlowInputDataDescription(name, info.AnchorData.IsList, false, info.AnchorData.Type));
                flow.Input = newInputs.ToArray();
            }
            else
            {
                // Checks to make sure the two inputs have the same definition. If not it will error out by design.
                // It will need to be fixed in the UI.
                if (input.Type == null || !input.Type.Equals(info.AnchorData.Type) || input.IsList != info.AnchorData.IsList)
                {
                    throw new ArgumentException("A rule input named '" + name + "' already exists.", "name");
                }
            }

            RuleStep rootStep = flow.GetRootStep();
            RuleStep parentGroup = flow.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

            if(parentGroup == null)
            {
                throw new InvalidOperationException("Invalid truth table structure.");
            }

            // A new column means one new cell under every existing row; a table with no rows gets
            // the input but no cells.
            RuleStep[] rows = flow.GetStepsByParentId(parentGroup.Id, RuleStepType.AllGroup).ToArray();
            List<String> newRuleData = new List<string>();

            foreach (RuleStep row in rows)
            {
                RuleStep step = new RuleStep()
                {
                    ParentGroupId = row.Id
                };

                // New cells start disabled and take the caller's NOT setting; the two edit-service
                // calls below then set their anchor and step.
                step.IsDisabled = true;
                step.EvaluateWithNot = evaluateAsNot;

                flow.AddStep(step);
                newRuleData.Add(step.Id);
            }

            // The anchor data of all new cells is set to the input name chosen above.
            RuleEditService.Instance.SetTruthTableAnchorData(context, editSessionId, newRuleData.ToArray(), name);
            // Every new cell is bound to the extension using the text "extension:" followed by its
            // id, so id abc gives "extension:abc", under the "Custom" category.
            RuleEditService.Instance.SetTruthTableStep(context, editSessionId, newRuleData.ToArray(), new string[] { "Custom" }, string.Format("extension:{0}", ruleId));
        }

        /// <summary>
        /// Removes a columns and input by name.
        /// </summary>
        public void RemoveRuleByInput(AbstractUserContext context, string editSessionId, string name, bool removeInput)
        {
            // Finds columns by the input they read rather than by position, then optionally drops
            // that input from the flow.
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);
            RuleStep rootStep = flow.GetRootStep();
            RuleStep parentGroup = flow.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

            if (parentGroup == null)
            {
                throw new InvalidOperationException("Invalid truth table structure.");
            }

            RuleStep[] rows = flow.GetStepsByParentId(parentGroup.Id, RuleStepType.AllGroup).ToArray();
            List<String> toDelete = new List<string>();

            foreach (RuleStep row in rows)
            {
                foreach (RuleStep step in flow.GetStepsByParentId(row.Id, RuleStepType.Step))
                {
                    // Only cells whose anchor is a select-value mapping with a path equal to name
                    // match; cells anchored by any other mapping type are left alone.
                    if (step.AnchorDataMapping is SelectValueInputMapping && ((SelectValueInputMapping)step.AnchorDataMapping).GetPathAsString() == name)
                    {
                        toDelete.Add(step.Id);
                    }
                }
            }

            if (toDelete.Count > 0)
            {
                // All matching cells across all rows are removed in one call, and only when at
                // least one matched.
                RuleEditService.Instance.RemoveTruthTableColumn(context, editSessionId, toDelete.ToArray());
            }

            if (removeInput)
            {
                // The input is removed only when it exists; other inputs keep their order.
                if ((flow.Input ?? new FlowInputDataDescription[0]).FirstOrDefault(d => d != null && d.Name == name) != null)
                {
                    flow.Input = (flow.Input ?? new FlowInputDataDescription[0]).Where(i => i != null && i.Name != name).ToArray();
                }
            }
        }

        /// <summary>
        /// Removes a whole column that is being evaluated.
        /// </summary>
        public void RemoveRuleByPosition(AbstractUserContext context, string editSessionId, int column)
        {
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);
            RuleStep rootStep = flow.GetRootStep();
            RuleStep parentGroup = flow.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

            if (parentGroup == null)
            {
                throw new InvalidOperationException("Invalid truth table structure.");
            }

            RuleStep[] rows = flow.GetStepsByParentId(parentGroup.Id, RuleStepType.AllGroup).ToArray();
            List<String> toDelete = new List<string>();

            foreach (RuleStep row in rows)
            {
                RuleStep[] steps = flow.GetStepsByParentId(row.Id, RuleStepType.Step).ToArray();
                // Rows with fewer cells than the position are skipped, so uneven rows lose only
                // the cells they have there.
                if (steps.Length > column)
                {
                    toDelete.Add(steps[column].Id);
                }
            }

            if (toDelete.Count > 0)
            {
                RuleEditService.Instance.RemoveTruthTableColumn(context, editSessionId, toDelete.ToArray());
            }
        }

        /// <summary>
        /// Gets the parameters for a rule.
        /// </summary>
        public RuleParameter[] GetRuleParameters(AbstractUserContext context, string ruleId)
        {
            // Reads the stored rule, so unsaved session edits to inputs are not reflected;
            // GetRuleParametersFromSession reads the session copy instead.
            Rule rule = RuleEngine.LoadRuleByID(ruleId, true, true, false);
            return GetRuleParameters(rule);
        }

        /// <summary>
        /// Gets all rules associated parameters.
        /// </summary>
        public RuleParameter[] GetRuleParametersFromSession(AbstractUserContext context, string editSessionId)
        {
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);

            return GetRuleParameters(flow);
        }

        /// <summary>
        /// A null rule or null InputData gives an empty array; each input becomes a parameter with
        /// its type descriptor, list flag and name.
        /// </summary>
        private RuleParameter[] GetRuleParameters(Rule rule)
        {
            DataDescription[] dataDescriptions = rule != null ? rule.InputData : null;
            dataDescriptions ??= new DataDescription[0];

            return dataDescriptions.Select(d => new RuleParameter()
            {
                DataTypeName = d.Type.Descriptor,
                IsList = d.IsList,
                Name = d.Name
            }).ToArray();
        }

        /// <summary>
        /// Adds a rule return value to change the truth table to be a data rule that returns multiple values.
        /// </summary>
        public void AddRuleReturn(AbstractUserContext context, string editSessionId, string name, string dataTypeName, bool isList)
        {
            // Adding a return turns the table into a multiple-data rule; a table already of either
            // multiple type keeps its current type.
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);

            // The type switch happens before the type name is resolved, so an unknown dataTypeName
            // still leaves the rule type changed.
            if (flow.RuleType != RuleType.MultipleDataRule && flow.RuleType != RuleType.MultipleDataRuleValueOutput)
            {
                flow.RuleType = RuleType.MultipleDataRuleValueOutput;
            }

            DecisionsType type = DataStructureService.GetDecisionsTypeByFullName(dataTypeName);

            if (type == null)
            {
                throw new ArgumentException("Type '" + dataTypeName + "' not found.", "dataTypeName");
            }

            List<FlowInputDataDescription> outputs = new List<FlowInputDataDescription>(flow.MultipleOutputData ?? new FlowInputDataDescription[0]);

            // Return names must be unique; a repeat raises ArgumentException and leaves the
            // outputs unchanged.
            if (outputs.Any(d => d.Name == name))
            {
                throw new ArgumentException("A rule return named '" + name + "' already exists.", "name");
            }

            outputs.Add(new FlowInputDataDescription(name, isList, false, type));

            // The outputs array is replaced as a whole, with the new return appended last.
            flow.MultipleOutputData = outputs.ToArray();
        }

        /// <summary>
        /// Removes a rule return value by name.
        /// </summary>
        public void RemoveRuleReturn(AbstractUserContext context, string editSessionId, string name)
        {
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);

            // For rules that are not multiple-data rules there are no returns, so the call does
            // nothing.
            if (flow.RuleType != RuleType.MultipleDataRule && flow.RuleType != RuleType.MultipleDataRuleValueOutput)
            {
                return;
            }

            List<FlowInputDataDescription> returns = new List<FlowInputDataDescription>(flow.MultipleOutputData ?? new FlowInputDataDescription[0]);

            // Only the first return with that name is removed; an unknown name leaves the outputs
            // unchanged.
            FlowInputDataDescription flowInput = returns.FirstOrDefault(i => i.Name == name);

            if (flowInput != null)
            {
                returns.Remove(flowInput);
                flow.MultipleOutputData = returns.ToArray();
            }
        }

        /// <summary>
        /// Gets all rule return values.
        /// </summary>
        public RuleParameter[] GetRuleReturns(AbstractUserContext context, string editSessionId)
        {
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);

            if (flow.RuleType != RuleType.MultipleDataRule && flow.RuleType != RuleType.MultipleDataRuleValueOutput)
            {
                // Non-multiple rules report null rather than an empty array;
                // GetTruthTableStructure passes that null on as RuleReturns.
                return null;
            }

            return (flow.MultipleOutputData ?? new FlowInputDataDescription[0]).Select(d => new RuleParameter()
            {
                DataTypeName = d.Type.Descriptor,
                IsList = d.IsList,
                Name = d.Name
            }).ToArray();
        }

        /// <summary>
        /// Runs a rule with the given data.
        /// </summary>
        /// <param name="context">User making the request.</param>
        /// <param name="ruleId">Id of the rule to run.</param>
        /// <param name="data">Values to pass to the rule.</param>
        /// <param name="executionType">Controls run style of the rule.</param>
        public RuleReturnStructure[] RunRule(AbstractUserContext context, string ruleId, DataPair[] data, DataRuleExecutionType executionType)
        {
            // A fresh GUID string is passed with each run, so no two runs share that value.
            TruthTableResult[] rawResults = TruthTableEngine.RunTruthTable(ruleId, data, Guid.NewGuid().ToString());
            // A null from the engine is treated as no matching rows, which lets every execution
            // type below produce an empty result.
            if (rawResults == null)
            {
                rawResults = new TruthTableResult[] { };
            }

            RuleReturnStructure[] fullResults = BuildRuleReturnStructure(ruleId, rawResults);

            switch (executionType)
            {
                case DataRuleExecutionType.All:
                    // All returns every row result in the order the engine gave them.
                    return fullResults.ToArray();
                case DataRuleExecutionType.First:
                    // First and Last return a one-element array, or an empty array when nothing
                    // matched.
                    return fullResults.Any() ? new RuleReturnStructure[] { fullResults.FirstOrDefault() } : Array.Empty<RuleReturnStructure>();
                case DataRuleExecutionType.Last:
                    return fullResults.Any() ? new RuleReturnStructure[] { fullResults.LastOrDefault() } : Array.Empty<RuleReturnStructure>();
                default:
                    // Any other execution type value yields null.
                    return null;
            }
        }

        private RuleReturnStructure[] BuildRuleReturnStructure(string ruleId, TruthTableResult[] rawResults)
        {
            // The rule is loaded once per call to read its type and output descriptions for every
            // result.
            Rule rule = RuleEngine.LoadRuleByID(ruleId, false, true, false);

            List<RuleReturnStructure> fullResult = new List<RuleReturnStructure>();
            foreach (TruthTableResult result in rawResults)
            {
                RuleReturnStructure structResult = new RuleReturnStructure()
                {
                    RuleDataId = result.RowStepId,
                };

                // A result with a null value keeps its row id but leaves RuleData unset.
                if(result.Value != null)
                {
                    switch (result.Value)
                    {
                        // Pair arrays are used as they are and a single pair is wrapped in an
                        // array; other values depend on the rule type.
                        case DataPair[] tmpPair:
                            structResult.RuleData = tmpPair;
                            break;
                        case DataPair tmpPair:
                            structResult.RuleData = new DataPair[1] { tmpPair };
                            break;
                        default:
                            // Only MultipleDataRule splits a composite value into named pairs;
                            // every other type, MultipleDataRuleValueOutput included, reports the
                            // whole value under the name "result".
                            if (rule.RuleType == RuleType.MultipleDataRule)
                            {
                                structResult.RuleData = ExpandCompositeTypeToDataPairs(rule, result.Value);
                            }
                            else
                            {
                                structResult.RuleData = new DataPair[] { new DataPair("result", result.Value) };
                            }

                            break;
                    }
                }

                fullResult.Add(structResult);
            }

            return fullResult.ToArray();
        }

        /// <summary>
        /// Produces one pair per output description, in description order, each reading the
        /// property of that name from value through DataUtilities.GetValue; a rule with no
        /// descriptions gives an empty array.
        /// </summary>
        private DataPair[] ExpandCompositeTypeToDataPairs(Rule rule, object value)
        {
            List<DataPair> pairs = new List<DataPair>();
            foreach (DataDescription desc in rule.MultipleOutputDataDescriptions ?? new DataDescription[0])
            {
                object propValue = TorveNor.Utilities.Data.DataUtilities.GetValue(value, desc.Name, false, true);

                pairs.Add(new DataPair(desc.Name, propValue));
            }

            return pairs.ToArray();
        }

        /// <summary>
        /// Gathers the first row, the parameters and the returns of the in-session table into one
        /// structure for a caller.
        /// </summary>
        public TruthTableStructure GetTruthTableStructure(AbstractUserContext user, string editSessionId)
        {
            TruthTableStructure structure = new TruthTableStructure();
            RuleRowStructure[] rows = GetRuleRows(user, editSessionId);
            // FirstRowData stays unset for a table with no rows.
            if (rows != null && rows.Length > 0)
            {
                structure.FirstRowData = rows[0];
            }

            structure.RuleParameters = GetRuleParametersFromSession(user, editSessionId);
            structure.RuleReturns = GetRuleReturns(user, editSessionId);

            return structure;
        }

        /// <summary>
        /// Removes every child of the row container, whatever its step type, one edit-service call
        /// per child.
        /// </summary>
        public void DeleteAllRows(AbstractUserContext context, string editSessionId)
        {
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);
            RuleStep rootStep = flow.GetRootStep();
            RuleStep parentGroup = flow.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

            if (parentGroup == null)
            {
                throw new LoggedException("Invalid rule structure");
            }

            var steps = flow.GetStepsByParentId(parentGroup.Id);

            if (steps != null)
            {
                foreach (var step in steps)
                {
                    // Guards against the container itself appearing among its children, so the
                    // container is never deleted.
                    if (step.Id != parentGroup.Id)
                    {
                        DeleteRuleRow(context, editSessionId, step.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Appends the given rows in RowOrder order; with deleteAllExistingRowsBeforeAdding, the
        /// table is first cut down to its first row, which then takes the first entry.
        /// </summary>
        public void CreateRuleRows(AbstractUserContext context, string editSessionId, RuleEditStructureList[] data,
            bool deleteAllExistingRowsBeforeAdding = false)
        {
            var orderedList = new List<RuleEditStructureList>();
            // OrderBy keeps entries with equal RowOrder in their given order; null data throws
            // ArgumentNullException here.
            orderedList.AddRange(data.OrderBy(x => x.RowOrder));

            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);
            RuleStep rootStep = flow.GetRootStep();
            RuleStep parentGroup = flow.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

            if (parentGroup == null)
            {
                throw new LoggedException("Invalid truth table structure");
            }

            if (deleteAllExistingRowsBeforeAdding)
            {
                var rows = flow.GetStepsByParentId(parentGroup.Id)?.ToList();
                if (rows != null)
                {
                    var stepsArray = rows.ToArray();

                    // Starts at 1 so the first child survives, which leaves a row for the first
                    // entry to be written into.
                    for (var i = 1; i < stepsArray.Length; i++)
                    {
                        if (stepsArray[i].Id != parentGroup.Id)
                        {
                            DeleteRuleRow(context, editSessionId, stepsArray[i].Id);
                        }
                    }


                    // Re-reads the children after the deletions, so stepsArray now holds the kept
                    // row.
                    stepsArray = flow.GetStepsByParentId(parentGroup.Id)?.ToArray();
                    var firstRowData = orderedList.FirstOrDefault();

                    if (stepsArray.Any() && firstRowData != null)
                    {
                        // For entries with RowOrder 3, 1 and 2, the entry with RowOrder 1
                        // overwrites the kept row and the other two are added as new rows.
                        TruthTableHelper.UpdateRow(flow, parentGroup, stepsArray[0].Id,
                            firstRowData.ColumnData);

                        // The first entry is consumed by the kept row, so it is not added again below.
                        orderedList.Remove(firstRowData);
                    }
                }
            }

            // Each remaining entry becomes a new row added under the container and then filled
            // from its column data.
            foreach (var row in orderedList)
            {
                // Unlike CreateRuleRow, rows here are added through TruthTableHelper directly
                // rather than through the edit service.
                var step = TruthTableHelper.AddRow(flow, parentGroup, null);
                TruthTableHelper.UpdateRow(flow, step, row.ColumnData);
            }
        }

        public RuleType GetTruthTableType(AbstractUserContext context, string editSessionId)
        {
            // Both null and empty session ids raise ArgumentNullException.
            if (string.IsNullOrEmpty(editSessionId))
            {
                throw new ArgumentNullException(nameof(editSessionId));
            }

            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId);

            return flow.RuleType;
        }

        /// <summary>
        /// Sets one named output value on a row from its string form and marks the flow changed.
        /// </summary>
        public void SetTruthTableSpecifiedResultValue(AbstractUserContext userContext, string ruleSessionId, TruthTableSpecifiedResult specResult)
        {
            if (specResult == null)
            {
                throw new ArgumentNullException(nameof(specResult));
            }

            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId);

            if (flow == null)
            {
                throw new LoggedException("Rule not found by session Id: " + ruleSessionId);
            }

            RuleStep rowStep = flow.GetStepById(specResult.RuleStepId);

            if (rowStep == null)
            {
                throw new ArgumentException("Rule step not found.",nameof(specResult.RuleStepId));
            }

            // The target must be a row (an AllGroup step); a cell or other step id raises
            // ArgumentException.
            if (rowStep.StepType != RuleStepType.AllGroup)
            {
                throw new ArgumentException("Rule step is not a truth table row container.", nameof(specResult.RuleStepId));
            }

            TruthTableHelper.SetOutputValueFromString(flow, rowStep, specResult.Name, specResult.Value);

            // SetChanged runs only after the value is written, so a failed lookup leaves the
            // flow's change state untouched.
            flow.SetChanged();
        }

        /// <summary>
        /// Sets the table's default output, used as a value on the data override step rather than
        /// on a row.
        /// </summary>
        public void SetDefaultResultValue(AbstractUserContext userContext, string ruleSessionId, TruthTableSpecifiedResult specResult)
        {
            if (specResult == null)
            {
                throw new ArgumentNullException(nameof(specResult));
            }

            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId);

            if (flow == null)
            {
                throw new LoggedException("Rule not found by session Id: " + ruleSessionId);
            }

            // A data-return rule has one default, built from the "Outcome Data" mapping with a
            // "Specified Outcome Data" description of the rule's override output type.
            if (flow.RuleType == RuleType.DataReturnRule)
            {
                var mapping = TruthTableHelper.GetDefaultValueMapping(flow, "Outcome Data");
                var desc = new DataDescription(flow.OverrideOutputType, "Specified Outcome Data", flow.IsList, true);

                var value = mapping.SetInputMappingValueFromString(specResult.Value, desc);

                flow.GetDataOverrideStep().AddInputMapping(value);
                // The property change is raised on the override step after the mapping is added to
                // it.
                flow.GetDataOverrideStep().OnPropertyChanged(null);
            }

            // With multiple outcomes, the description is picked by specResult.Name, and an unknown
            // name throws. If the rule is both a data-return rule and multi-outcome, both branches
            // run.
            if (flow.IsMultiOutcomes)
            {
                DataDescription desc = (flow.DefinedOutputDataDescriptions)?.FirstOrDefault(m => m.Name == specResult.Name);
                if (desc == null)
                {
                    throw new InvalidOperationException("No editable output data found for the specified result.");
                }

                var mapping = TruthTableHelper.GetDefaultValueMapping(flow, specResult.Name);
                var value = mapping.SetInputMappingValueFromString(specResult.Value, desc);

                flow.GetDataOverrideStep().AddInputMapping(value);
                flow.GetDataOverrideStep().OnPropertyChanged(null);
            }

            // The flow is marked changed even when neither branch applied.
            flow.SetChanged();
        }

        public void SetHasNoMatchOutcome(AbstractUserContext userContext, string ruleSessionId, bool value)
        {
            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId);

            if (flow == null)
            {
                throw new LoggedException("Rule not found by session Id: " + ruleSessionId);
            }

            // The flag is stored on the in-session flow and only persisted when the session is
            // saved.
            flow.HasNoMatchOutcome = value;
            flow.SetChanged();
        }

        public void SetRunTruthTableOptionsOnProvider(AbstractUserContext user, string ruleSessionId,  string providerId, RunTruthTableOptions options)
        {
            if (string.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException(nameof(ruleSessionId));
            }

            Rule flow = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId);
            // Looks up the flow's sample set provider by ID; an unmatched id raises
            // LoggedException.
            var provider = flow.SampleSetProviders.FirstOrDefault(sp => sp.ID == providerId);

            if (provider == null)
            {
                throw new LoggedException("Sample Set Provider is not found by Id: " + providerId);
            }

            // The options are saved as a single setting named "RunTruthTableOptions" through the
            // provider's own SaveSettings.
            provider.SaveSettings(new DataPair[] { new DataPair("RunTruthTableOptions", options) });
        }

        public SampleSetDataCoverage RunSampleSet(AbstractUserContext userContext, string ruleId, string sampleSetId)
        {
            if (string.IsNullOrEmpty(ruleId))
            {
                throw new ArgumentNullException(nameof(ruleId));
            }

            if (string.IsNullOrEmpty(sampleSetId))
            {
                throw new ArgumentNullException(nameof(sampleSetId));
            }

            // Runs samples against the stored rule, so unsaved session edits are not included.
            Rule flow = RuleEngine.LoadRuleByID(ruleId, false, true, false);
            SampleSetDataCoverage sampleRun = TruthTableSamplingEngine.RunSampleSet(flow, sampleSetId);
            
            return sampleRun;
        }

        public string ConvertToRegularTruthTable(AbstractUserContext user, string externatTruthTableId, string newTruthTableName)
        {
            if (string.IsNullOrEmpty(externatTruthTableId))
            {
                throw new ArgumentNullException(nameof(externatTruthTableId));
            }

            if (string.IsNullOrEmpty(newTruthTableName))
            {
                throw new ArgumentNullException(nameof(newTruthTableName));
            }

            // Delegates the conversion and returns the id of the newly created table.
            string newTruthTableId = TruthTableExternalDataEngine.ConvertToTruthTable(externatTruthTableId , newTruthTableName);
            return newTruthTableId;
        }
    }

    /// <summary>
    /// Describes one rule-engine extension offered as a truth-table column, as returned by
    /// GetRules.
    /// </summary>
    [DataContract(Namespace = TorveNor.ServiceLayer.Services.ServiceLayerServicesCommon.DecisionsContractNamespace)]
    public class RuleExtension
    {
        /// <summary>
        /// Holds the extension's component registration id and is cross-referenced to that behavior
        /// component; AddRule takes it as ruleId.
        /// </summary>
        [CrossRef("ComponentRegistrationId", Entity.ComponentType.Behavior)]
        [DataMember]
        public string RuleId { get; set; }
        [DataMember]
        public string RuleName { get; set; }
        /// <summary>
        /// The extension input with the lowest SortIndex, whose type and list flag decide the shape
        /// of the input AddRule creates.
        /// </summary>
        [DataMember]
        public DataDescription AnchorData { get; set; }

        private String ruleId;
    }
}
