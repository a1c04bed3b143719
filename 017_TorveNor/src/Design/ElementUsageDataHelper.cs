/*
 * Collects the outgoing links of a flow, rule, matrix rule or form surface as usage records, each
 * pairing a target entity id with the role it plays. Each collector walks its element's parts in a
 * fixed order, appending records from link-providing steps, mappings and actions. The flow, rule
 * and matrix collectors finish by turning data type names into DataType records through
 * GetTypeNames and GetUsagesFromData, and return an empty array for an element with no
 * registration. Records from different sources are appended without removing repeats, so one
 * target can appear more than once.
 */
using TorveNor.ComponentData;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design
{

    internal static class ElementUsageDataHelper
    {
        /// <summary>
        /// Starts from the flow's input and outcome type names, then adds each step's link usages,
        /// its input and output mapping usages and the types it reads, and converts all names to
        /// DataType records at the end.
        /// </summary>
        internal static ElementUsageData[] GetUsageDataForFlow(Flow.Flow flow)
        {
            // An unregistered flow yields an empty array rather than null, so callers can iterate
            // without a check.
            if (flow.GetElementRegistration() == null)
            {
                return new ElementUsageData[0];
            }

            var results = new List<ElementUsageData>();

            // The step loop below appends read types to this same list, so a type that is both an
            // input and a read type appears once.
            var dataTypeNames = GetTypeNames(flow.InputData, flow.OutcomeScenarios);

            foreach(var step in flow.Steps ?? new FlowStep[0])
            {
                // Only wrapped steps that provide element links contribute direct usages; a null
                // or empty result adds nothing.
                if(step.WrappedStep is IElementLinkProvider elementProvider)
                {
                    var usages = elementProvider.GetElementUsages();
                    if(usages != null && usages.Length > 0)
                    {
                        results.AddRange(usages);
                    }
                }

                // Null mapping arrays and null results are both replaced by empty arrays, so a
                // step without mappings adds no records.
                results.AddRange(Flow.Mapping.Extenders.GetElementUsageData(step.InputMapping ?? new IInputMapping[0]) ?? new ElementUsageData[0]);
                results.AddRange(Flow.Mapping.Extenders.GetElementUsageData(step.OutputMapping ?? new IOutputMapping[0]) ?? new ElementUsageData[0]);

                // data types that are read don't actually show up in the output data
                var dataDescriptionsForStep = FlowUtilities.GetDataDescriptionsForStep(step, DataDescriptionType.Read, true);
                if (dataDescriptionsForStep != null)
                {
                    foreach (var dataDescription in dataDescriptionsForStep)
                    {
                        if (dataDescription != null && dataDescription.Type != null)
                        {
                            var name = dataDescription.Type.GetTypeName();
                            // Contains uses ordinal string equality, so names that differ only in
                            // case are kept as separate entries.
                            if (!dataTypeNames.Contains(name))
                            {
                                dataTypeNames.Add(name);
                            }
                        }
                    }
                }
            }

            // add a usage to these data types (input, output, and read types used by the flow)
            results.AddRange(GetUsagesFromData(dataTypeNames));

            return results.ToArray();
        }

        /// <summary>
        /// Walks steps like the flow collector but also takes anchor data mappings, link-providing
        /// actions and the implicit multiple-data type; its data type names come only from the
        /// rule's input data and outcome scenarios.
        /// </summary>
        internal static ElementUsageData[] GetUsageDataForRule(Rule rule)
        {
            if (rule.GetElementRegistration() == null)
            {
                return new ElementUsageData[0];
            }

            var results = new List<ElementUsageData>();

            // A null step list is treated as empty.
            foreach(var step in rule.Steps ?? new RuleStep[0])
            {
                if(step.WrappedStep is IElementLinkProvider elementProvider)
                {
                    var usages = elementProvider.GetElementUsages();
                    if(usages != null && usages.Length > 0)
                    {
                        results.AddRange(usages);
                    }
                }

                // A step without an anchor mapping skips this source.
                if (step.AnchorDataMapping != null)
                {
                    results.AddRange(Flow.Mapping.Extenders.GetElementUsageData(step.AnchorDataMapping) ?? new ElementUsageData[0]);
                }

                results.AddRange(Flow.Mapping.Extenders.GetElementUsageData(step.InputMapping ?? new IInputMapping[0]) ?? new ElementUsageData[0]);
            }

            // Action providers are only scanned when actions are allowed; a provider that returns
            // null adds nothing, as for steps.
            if(rule.AllowActions)
            {
                foreach(var provider in rule.GetAllActions().OfType<IElementLinkProvider>())
                {
                    results.AddRange(provider.GetElementUsages() ?? new ElementUsageData[0]);
                }
            }
            // For a multiple-data rule, the name from GetMultipleDataTypeName is added directly
            // with the RuleOutcomeType role, without the existence lookup that GetUsagesFromData
            // applies to other type names.
            if(rule.RuleType == RuleType.MultipleDataRule)
            {
                // add the implicit data type link
                results.Add(new ElementUsageData()
                {
                    ToEntityId = rule.GetMultipleDataTypeName(),
                    Role = ElementUsageRole.RuleOutcomeType
                });
            }

            var dataTypeNames = GetTypeNames(rule.InputData, rule.OutcomeScenarios);

            results.AddRange(GetUsagesFromData(dataTypeNames));

            return results.ToArray();
        }

        /// <summary>
        /// Links the left and top flows, the mapping of each intersection cell and, when actions
        /// are allowed, each cell's link-providing actions, then the types of all input data and
        /// outcome scenarios.
        /// </summary>
        internal static ElementUsageData[] GetUsageDataForMatrixRule(MatrixRule matrixRule)
        {
            if (matrixRule.GetElementRegistration() == null)
            {
                return new ElementUsageData[0];
            }

            var results = new List<ElementUsageData>();

            // A blank or whitespace-only flow id is skipped, so an unset axis adds no record; the
            // same flow on both axes adds two records.
            if(!string.IsNullOrWhiteSpace(matrixRule.LeftFlowId))
            {
                results.Add(new ElementUsageData()
                {
                    Role = ElementUsageRole.Flow,
                    ToEntityId = matrixRule.LeftFlowId
                });
            }
            if (!string.IsNullOrWhiteSpace(matrixRule.TopFlowId))
            {
                results.Add(new ElementUsageData()
                {
                    Role = ElementUsageRole.Flow,
                    ToEntityId = matrixRule.TopFlowId
                });
            }

            // The intersections are flattened from their outer values into single cells; a cell
            // without a mapping adds nothing.
            foreach (var cell in matrixRule.GetIntersections().Select(x => x.Value).SelectMany(x => x.Values))
            {
                if (cell.Mapping != null)
                {
                    results.AddRange(Flow.Mapping.Extenders.GetElementUsageData(cell.Mapping));
                }
            }

            // A cell's actions link to the flows they run, as a rule's actions do.
            if (matrixRule.AllowActions)
            {
                // A cell's null action list counts as empty; only link-providing actions
                // contribute, and a null result adds nothing.
                foreach (var provider in matrixRule.Intersections.SelectMany(cell => cell.Actions ?? new IRuleAction[0]).OfType<IElementLinkProvider>())
                {
                    results.AddRange(provider.GetElementUsages() ?? new ElementUsageData[0]);
                }
            }

            var dataTypeNames = GetTypeNames(matrixRule.GetAllInputData(), matrixRule.OutcomeScenarios);

            results.AddRange(GetUsagesFromData(dataTypeNames));


            return results.ToArray();
        }

        /// <summary>
        /// No registration check here, unlike the other element kinds; FormFlowData and
        /// RootContainer are also used without null guards.
        /// </summary>
        internal static ElementUsageData[] GetUsageDataForFormSurface(ComponentData.FormSurface formSurface)
        {
            var results = new List<ElementUsageData>();
            // Background, data flow and rule ids are taken only when non-blank; null entries and
            // null collections are skipped.
            if (!string.IsNullOrWhiteSpace(formSurface.FormBackgroundId))
            {
                results.Add(new ElementUsageData()
                {
                    ToEntityId = formSurface.FormBackgroundId,
                    Role = ElementUsageRole.FormBackground
                });
            }

            foreach (var df in formSurface.DataFlows ?? new NorbeTix.UI.Forms.FormDataFlow[0])
            {
                if (df != null && !string.IsNullOrWhiteSpace(df.FlowId))
                {
                    results.Add(new ElementUsageData()
                    {
                        ToEntityId = df.FlowId,
                        Role = ElementUsageRole.DataFlow
                    });
                }
            }

            foreach (var vr in formSurface.VisibilityRules ?? new NorbeTix.UI.Forms.FormVisibilityRule[0])
            {
                if (vr != null && !string.IsNullOrWhiteSpace(vr.RuleId))
                {
                    results.Add(new ElementUsageData()
                    {
                        ToEntityId = vr.RuleId,
                        Role = ElementUsageRole.FormVisibilityRule
                    });
                }
            }

            foreach (var cr in formSurface.CustomRules ?? new NorbeTix.UI.Forms.FormCustomRule[0])
            {
                if (cr != null && !string.IsNullOrWhiteSpace(cr.RuleId))
                {
                    results.Add(new ElementUsageData()
                    {
                        ToEntityId = cr.RuleId,
                        Role = ElementUsageRole.FormValidationRule
                    });
                }
            }

            // Outcome rules sit one level deeper, inside groups, and each rule with a non-blank id
            // becomes a FormOutcomeRule record.
            foreach (var outcomeRuleGroup in formSurface.OutcomeRuleGroups ?? new NorbeTix.UI.Forms.FormOutcomeRuleGroup[0])
            {
                if (outcomeRuleGroup != null && outcomeRuleGroup.Rules != null)
                {
                    foreach (var the in outcomeRuleGroup.Rules)
                    {
                        if (the != null && !string.IsNullOrWhiteSpace(the.RuleId))
                        {
                            results.Add(new ElementUsageData()
                            {
                                ToEntityId = the.RuleId,
                                Role = ElementUsageRole.FormOutcomeRule
                            });
                        }
                    }
                }
            }

            // IsNotEmpty guards the form flow loop, which adds each non-blank rule id with the
            // ActiveFormFlow role.
            if(formSurface.FormFlowData.IsNotEmpty())
            {
                foreach(var ffd in formSurface.FormFlowData)
                {
                    if(ffd != null && !string.IsNullOrWhiteSpace(ffd.RuleId))
                    {
                        results.Add(new ElementUsageData
                        {
                            ToEntityId = ffd.RuleId,
                            Role = ElementUsageRole.ActiveFormFlow
                        });
                    }
                }
            }

            // Children of the root container that provide element links add their own usages; a
            // null or empty result adds nothing.
            var entities = formSurface.RootContainer.EnumerateChildren();

            var elementProviders = entities.OfType<IElementLinkProvider>();

            foreach (IElementLinkProvider provider in elementProviders)
            {
                var elementUsageData = provider.GetElementUsages();
                if (elementUsageData != null && elementUsageData.Length > 0)
                {
                    results.AddRange(elementUsageData);
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Gets data type names associated with an element
        /// </summary>
        /// <param name="inputData"></param>
        /// <param name="outputScenarios"></param>
        /// <returns></returns>
        private static IList<string> GetTypeNames(DataDescription[] inputData, OutcomeScenarioData[] outputScenarios)
        {
            // Builds one list without repeats, input types first and then output types scenario by
            // scenario, skipping null descriptions, null types and scenarios without output data;
            // inputs Customer and outcomes with Customer and Order give Customer, Order.
            var dataTypeNames = new List<string>();
            if (inputData != null)
            {
                foreach (var dataDescription in inputData)
                {
                    if (dataDescription?.Type != null)
                    {
                        string name = dataDescription.Type.GetTypeName();
                        if (!dataTypeNames.Contains(name))
                        {
                            dataTypeNames.Add(name);
                        }
                    }
                }
            }
            if (outputScenarios != null)
            {
                foreach (var outputScenario in outputScenarios)
                {
                    if (outputScenario?.OutputData != null)
                    {
                        foreach (var dataDescription in outputScenario.OutputData)
                        {
                            if (dataDescription?.Type != null)
                            {
                                string name = dataDescription.Type.GetTypeName();
                                if (!dataTypeNames.Contains(name))
                                {
                                    dataTypeNames.Add(name);
                                }
                            }
                        }
                    }
                }
            }

            return dataTypeNames;
        }

        /// <summary>
        /// Converts a list of type names into element usage data
        /// </summary>
        /// <param name="typeNames"></param>
        /// <returns></returns>
        private static ElementUsageData[] GetUsagesFromData(IList<string> typeNames)
        {
            var results = new List<ElementUsageData>();
            foreach (string typeName in typeNames)
            {
                // Each name is looked up once; with Customer and a deleted Order, only one
                // DataType record, for Customer, is returned.
                var dataStructure = DataStructureService.GetDataStructureByName(typeName);

                // add a uses relationship, removing ones that don't exist (eg. deleted after configuring a flow)
                if (dataStructure != null)
                {
                    results.Add(new ElementUsageData()
                    {
                        Role = ElementUsageRole.DataType,
                        ToEntityId = typeName
                    });
                }
            }

            return results.ToArray();
        }
    }
}
