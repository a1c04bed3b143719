using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System.CodeDom.Compiler;
using TorveNor.Utilities.Extensions;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow
{
    public static class FlowUtilities
    {
        private static Log log = new Log("Flow Engine");

        public static Mapping.DataDescription[] GetDataDescriptionsForStep(AbstractFlowStep step, DataDescriptionType descriptionType, bool includeFlowInput = true)
        {
            Mapping.DataDescription[] descriptions = null;
            if (step is FlowStep fs)
            {
                descriptions = fs.GetDataDescriptionsForStep(descriptionType, true, false, includeFlowInput);
            }
            else if (step is RuleStep rs)
            {
                if (descriptionType == DataDescriptionType.Write)
                {
                    // Rules don't change at runtime, so they never have this direction.
                    descriptions = new Mapping.DataDescription[0];
                }
                else
                {
                    descriptions = RuleEngine.GetRuleStepInputs(rs, string.Empty);
                }
            }

            if (descriptions != null)
            {
                // The copying below only runs when at least one description can be null or is
                // read-only data that is not a constant. Otherwise the array is returned unchanged.
                if (descriptions.Any(dd => dd.CanBeNull || (dd.IsReadOnly && !Flow.IsConstantName(dd.Name))))
                {
                    List<Mapping.DataDescription> newList = new List<Mapping.DataDescription>();
                    foreach (Mapping.DataDescription d in descriptions)
                    {
                        Mapping.DataDescription retVal = d;
                        if (retVal.CanBeNull)
                        {
                            retVal = retVal.CloneData();
                            retVal.CanBeNull = false;
                        }

                        // Constant names keep their read-only flag.
                        if (retVal.IsReadOnly && !Flow.IsConstantName(retVal.Name))
                        {
                            retVal = retVal.CloneData();
                            retVal.IsReadOnly = false;
                        }

                        newList.Add(retVal);
                    }
                    descriptions = newList.ToArray();
                }
            }

            // This check also catches a FlowStep whose GetDataDescriptionsForStep returned null,
            // not only unknown step types.
            if (descriptions == null)
            {
                throw new InvalidOperationException("Unknown flow step type.");
            }

            return descriptions;
        }

        public static Mapping.DataDescription[] GetFlowDataDescription(Flow flow, DataDescriptionType descriptionType, string dataPath)
        {
            // ToArray never returns null, so the null test only guards the empty case.
            Mapping.DataDescription[] flowData = GetAllFlowDataDescriptions(flow, descriptionType).ToArray();
            if (flowData == null || flowData.Length == 0)
            {
                return new Mapping.DataDescription[0];
            }

            if (string.IsNullOrEmpty(dataPath))
            {
                return flowData;
            }

            // This checks that the path exists using Read, whatever descriptionType is. A path
            // that is missing gives an empty array rather than null.
            if(DataUtilities.GetDataDescription(flowData, dataPath, DataDescriptionType.Read, true) == null)
                return new Mapping.DataDescription[0];

            return DataUtilities.GetDataDescriptions(flowData, dataPath, descriptionType, true) ?? new Mapping.DataDescription[0];
        }

        public static FlowStep[] GetStepsUsingDataAsInput(Flow f, string dataName)
        {
            List<FlowStep> results = new List<FlowStep>();
            if (f.Steps != null)
            {
                foreach (FlowStep step in f.Steps)
                {
                    foreach (IInputMapping input in step.InputMapping ?? new IInputMapping[0])
                    {
                        if (input.UsesData(dataName))
                        {
                            results.Add(step);
                            break;
                        }
                    }
                }

            }
            return results.ToArray();
        }

        public static FlowStep[] GetStepsUsingDataAsOutput(Flow f, string dataName)
        {
            List<FlowStep> results = new List<FlowStep>();
            if (f.Steps != null)
            {
                foreach (FlowStep step in f.Steps)
                {
                    foreach (IOutputMapping output in step.OutputMapping ?? new IOutputMapping[0])
                    {
                        if (output.UsesData(dataName))
                        {
                            results.Add(step);
                            break;
                        }
                    }
                }
            }
            return results.ToArray();
        }


        public static void RenameData(Flow f, string oldName, string newName)
        {
            if (ArrayUtilities.IsNotEmpty(f.GetFlowInputs()))
            {
                foreach (Mapping.DataDescription input in f.GetFlowInputs())
                {
                    // The input itself or a member path under it: "a" matches "a.b" but not "aa".
                    // Only the leading name is swapped, so "a" to "b" turns "a.a" into "b.a".
                    if (input.Name != null && (input.Name == oldName || input.Name.StartsWith(oldName + ".")))
                    {
                        input.Name = newName + input.Name.Substring(oldName.Length);
                    }
                }
            }

            // Step mappings are renamed even when there are no flow inputs.
            RenameMappings(f, oldName, newName);
        }

        public static void RenameMappings(Flow f, string oldName, string newName)
        {
            if (f.Steps != null)
            {
                foreach (FlowStep step in f.Steps)
                {
                    foreach (IOutputMapping output in step.OutputMapping ?? new IOutputMapping[0])
                    {
                        output.ChangeDataName(oldName, newName);
                    }

                    foreach (IInputMapping input in step.InputMapping ?? new IInputMapping[0])
                    {
                        input.ChangeDataName(oldName, newName);
                    }
                }
            }
        }

        public static IOutputMapping GetMappingForOutput(FlowStep step, string scenarioName, Mapping.DataDescription data, bool createMappings = true)
        {
            IOutputMapping[] stepMappings = null;
            // With createMappings false, the lookup never initializes mappings, so the result can
            // be null for a step that has not been configured yet.
            if (createMappings)
            {
                // Note that this property initializes the mapping if it doesn't exist.
                // If the step doesn't already have these available, you may want to call GetDescriptionsForUnconfiguredStep first.
                stepMappings = step.OutputMapping;
            }
            else
            {
                // Use the less expensive version where we don't need to worry about initialization
                stepMappings = step.GetMappingsWithoutProcessing();
            }

            if (stepMappings != null)
            {
                foreach (IOutputMapping map in stepMappings)
                {
                    // A match needs the scenario name, the data name and the list-ness to be
                    // equal. Name comparison is case-sensitive here.
                    if (map.OutputScenarioName == scenarioName &&
                        map.OutputDataName == data.Name &&
                        map.OutputDataIsList == data.IsList)
                    {
                        // The type name must match too; data without a type matches an empty type name.
                        if (map.OutputDataTypeName == (data.Type == null ? String.Empty : data.Type.Name))
                        {
                            return map;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This method flushes the cached steps only for the specific step that was updated.
        /// It does not check to see if the step type was changed.
        /// </summary>
        internal static void RefreshCachedLookups(FlowStep step)
        {
            //Are we caching anything at all?
            //Use the cached variable instead of the getter so we don't initialize the
            //cache at this point.
            if (cachedLookupsByFlow.Value == null && cachedMappingLookupsByFlow.Value == null)
            {
                return;
            }

            SyncDictionary<string, Mapping.DataDescription[]> flowDescriptionCache = null;
            // The per-flow caches are created here even though the entries below only get removed.
            // This keeps the later null checks cheap.
            if (step.Flow != null && !cachedLookupsByFlow.Value.TryGetValue(step.Flow, out flowDescriptionCache))
            {
                flowDescriptionCache = new SyncDictionary<string, Mapping.DataDescription[]>();
                cachedLookupsByFlow.Value[step.Flow] = flowDescriptionCache;
            }

            SyncDictionary<string, IOutputMapping> flowMappingCache = null;
            if (step.Flow != null && !cachedMappingLookupsByFlow.Value.TryGetValue(step.Flow, out flowMappingCache))
            {
                flowMappingCache = new SyncDictionary<string, IOutputMapping>();
                cachedMappingLookupsByFlow.Value[step.Flow] = flowMappingCache;
            }

            //Remove the cached list of descriptions for the step.  The prefix identifies the step
            foreach (OutcomeScenarioData outcome in step.OutcomeScenarios ?? new OutcomeScenarioData[0])
            {
                // The key is the flow id, a pipe, the step id and the exit point name, with
                // nothing between the last two. Step "s1" in flow "f1" with exit point "Done"
                // gives "f1|s1Done". It must be built the same way as in AddDataForStep, or the
                // entries there are never removed.
                string prefix = (step.Flow == null ? "" : step.Flow.Id) + "|" + step.Id + outcome.ExitPointName;

                //Remove the step - it's always cheap to remove since it's a simple array.
                if (flowDescriptionCache != null && flowDescriptionCache.ContainsKey(prefix))
                {
                    flowDescriptionCache.Remove(prefix);
                }

                //Remove the individually cached mappings with a descripton of the data that comes out of it.
                //We're iterating over each data description, and creating a key that includes the step that data was received in.
                //This key should be created the same way here and in AddDataForStep.
                if (flowMappingCache != null)
                {
                    foreach (Mapping.DataDescription dd in outcome.OutputData ?? new Mapping.DataDescription[0])
                    {
                        // Mapping keys append the data name to the outcome prefix, so "f1|s1Done"
                        // plus "Total" gives "f1|s1DoneTotal". This matches the key built in
                        // AddDataForStep.
                        string key = prefix + dd.Name;
                        if (flowMappingCache.ContainsKey(key))
                        {
                            flowMappingCache.Remove(key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This gathers the data published by one step outcome into descriptions, keyed by data
        /// name. Lookups go through the per-thread caches, which are created here if this thread
        /// has none yet.
        /// </summary>
        internal static void AddDataForStep(bool createMappings, Dictionary<string, Mapping.DataDescription> descriptions, FlowStep.FlowStepPathData input)
        {
            //Ensure the caching facilities have been initialized for this thread.
            if (cachedLookupsByFlow.Value == null)
            {
                cachedLookupsByFlow.Value = new SyncDictionary<Flow, SyncDictionary<string, Mapping.DataDescription[]>>();
            }

            if (cachedMappingLookupsByFlow.Value == null)
            {
                cachedMappingLookupsByFlow.Value = new SyncDictionary<Flow, SyncDictionary<string, IOutputMapping>>();
            }

            Mapping.DataDescription[] outputs = null;

            //Build a prefix that should be unique for the combination of step and outcome. 
            //This will be used to cache outputs.
            string prefix = (input.Step.Flow == null ? "" : input.Step.Flow.Id) + "|" + input.Step.Id + input.OutcomeName;

            //Obtain the list of mappings for the step that we're iterating over.
            SyncDictionary<string, Mapping.DataDescription[]> flowDescriptionCache = null;
            // This lookup uses input.Step.Flow directly as the dictionary key.
            if (!cachedLookupsByFlow.Value.TryGetValue(input.Step.Flow, out flowDescriptionCache))
            {
                flowDescriptionCache = new SyncDictionary<string, Mapping.DataDescription[]>();
                cachedLookupsByFlow.Value[input.Step.Flow] = flowDescriptionCache;
            }

            SyncDictionary<string, IOutputMapping> flowMappingCache = null;
            if (!cachedMappingLookupsByFlow.Value.TryGetValue(input.Step.Flow, out flowMappingCache))
            {
                flowMappingCache = new SyncDictionary<string, IOutputMapping>();
                cachedMappingLookupsByFlow.Value[input.Step.Flow] = flowMappingCache;
            }

            //Perform the mapping lookup that gets the data descriptions from the step.
            //Calving off the empty case is an optimization - this might get called a whole lot so lets use an empty array const instead of newing up thousands of arrays.
            if (!flowDescriptionCache.TryGetValue(prefix, out outputs))
            {
                OutcomeScenarioData data = GetOutcomeScenarioByName(input.Step, input.OutcomeName, false);

                //When descriptionType is write, step runtimes will return an empty list. For the focus of the design time
                //version of this method, we want the outgoing path.
                outputs = data == null ? null : data.OutputData;
                // A missing outcome is cached as the shared empty array, so later calls skip the
                // outcome lookup. The local outputs stays null on this call, and the loop below
                // does nothing either way.
                flowDescriptionCache[prefix] = outputs ?? empty;
            }

            //If there are no stored mappings for this step, we can go ahead and return.
            if (outputs != null && outputs.Length > 0)
            {
                foreach (Mapping.DataDescription output in outputs)
                {
                    //Obtain the current mapping that exists for the step.
                    //The null value returned from this is is the mapped data is not stored as an instance variable.
                    //It can also be null if createMappings is false.
                    IOutputMapping map = null;

                    // This key must be built the same way as in RefreshCachedLookups, or a refresh
                    // will leave stale mappings behind.
                    string outputKey = prefix + output.Name;

                    //NOTE: This is thread safe because the cache that is looked up and modified
                    //only exists in the scope of the thread.
                    if (flowMappingCache.ContainsKey(outputKey))
                    {
                        map = flowMappingCache[outputKey];
                    }
                    else
                    {
                        map = GetMappingForOutput(input.Step, input.OutcomeName, output, createMappings);

                        // Only found mappings are cached, so a missing one is looked up again on
                        // every call. This lets a mapping created later still be found.
                        if (map != null)
                        {
                            flowMappingCache[outputKey] = map;
                        }
                    }

                    if (map != null)
                    {
                        //Describe the outputs of the mapped data - it coincides with the data being translated through the mapping.
                        //In other words, the mapping outputs are not intended to directly create a variable that may be typed from a data source node.
                        foreach (var mapDesc in map.GetDataDescriptionForOutput())
                        {
                            //This check avoids adding weird nested data outputs from sub-step data.
                            //We never want a "foo[0].Bar" as a top level data type.
                            //This check only exists to minimize the impact on existing/undetectable broken flows.
                            if (string.IsNullOrEmpty(mapDesc.NestedVariableName) ||
                                !mapDesc.NestedVariableName.Contains('.') ||
                                !mapDesc.NestedVariableName.Contains('['))
                            {
                                string outputName = mapDesc.Name;

                                // Package flow edits submissions of a configured step do not reconfigure the data descriptions,
                                // so they can return null names. We need to ignore these in the data selector.
                                if (!String.IsNullOrWhiteSpace(outputName))
                                {
                                    Mapping.DataDescription foundData = null;
                                    // Duplicate names across steps keep the first description
                                    // seen. The two are merged by widening the stored one: if
                                    // either can be null, the result can be null, and if either is
                                    // read-only, the result is read-only.
                                    if (descriptions.TryGetValue(outputName, out foundData))
                                    {
                                        // A type or list-ness mismatch only logs a warning. The
                                        // description that was stored first wins.
                                        if (!SelveNo.AreTheSame(mapDesc.Type, foundData.Type) ||
                                            mapDesc.IsList != foundData.IsList)
                                        {
                                            log.WarnFilteredForDuplicates("Datatypes do not match between two flow steps: {0} ({1} vs {2})", 
                                                outputName, 
                                                mapDesc.Type.FormatName(mapDesc.IsList), 
                                                foundData.Type.FormatName(foundData.IsList));
                                        }

                                        // This changes the stored description object itself, not a
                                        // copy.
                                        if (mapDesc.CanBeNull != foundData.CanBeNull)
                                        {
                                            foundData.CanBeNull = true;
                                        }

                                        if (mapDesc.IsReadOnly != foundData.IsReadOnly)
                                        {
                                            foundData.IsReadOnly = true;
                                        }
                                    }
                                    else
                                    {
                                        descriptions[outputName] = mapDesc;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public static OutcomeScenarioData GetOutcomeScenarioByName(FlowStep step, String name, bool throwExceptionOnNotFound = true)
        {
            foreach (OutcomeScenarioData outcome in step.OutcomeScenarios ?? new OutcomeScenarioData[0])
            {
                // Null outcomes are skipped. The first outcome whose exit point name matches
                // exactly wins.
                if (outcome != null && outcome.ExitPointName == name)
                {
                    return outcome;
                }
            }

            if (throwExceptionOnNotFound)
            {
                throw new InvalidOperationException(string.Format("Outcome '{0}' not found for step '{1}'.", name, step.Name));
            }

            return null;
        }

        public static IInputMapping GetMappingForInput(IInputMapping[] mapping, string name)
        {
            // A null list or a null name gives null rather than an exception.
            if (mapping == null || name == null)
            {
                return null;
            }

            foreach (IInputMapping mapData in mapping)
            {
                if (mapData.InputDataName == name)
                {
                    return mapData;
                }
            }

            // The exact match pass runs first, so a case-only match can never override an exact
            // one.
            foreach(var mapData in mapping)
            {
                if((mapData.InputDataName ?? "").Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Normalize the name to be the same, this allows for an input to not be lost by case sensitive.
                    mapData.InputDataName = name;
                    return mapData;
                }
            }

            return null;
        }

        public static Mapping.DataDescription GetDataDescriptionForInput(Mapping.DataDescription[] dd, IInputMapping input)
        {
            // Either argument being null gives null.
            if (dd == null || input == null)
            {
                return null;
            }

            // Look for perfect match first:
            Mapping.DataDescription foo = dd.FirstOrDefault(d => d.Name == input.InputDataName);
            if (foo != null)
            {
                return foo;
            }

            // Look for case insensitive match:
            foo = dd.FirstOrDefault(d => (d.Name ?? "").Equals(input.InputDataName ?? "", StringComparison.InvariantCultureIgnoreCase));
            if(foo != null)
            {
                // Normalize the name to be the same, this allows for an input to not be lost by case sensitive.
                input.InputDataName = foo.Name;
            }
            return foo;
        }

        /// <summary>
        /// This method is useful for getting the valid list of input mappings the user could have to
        /// set in design at the moment.  This relies on the mappings having been normalized by some other method.
        /// </summary>
        public static IEnumerable<(Mapping.DataDescription Description, IInputMapping Mapping)> GetMappingsForInputs(IEnumerable<Mapping.DataDescription> dataDescriptions, IEnumerable<IInputMapping> mappings)
        {
            var retVal = new List<(Mapping.DataDescription desc, IInputMapping input)>();
            foreach(var dd in dataDescriptions)
            {
                // Each description is matched with the overload that also checks list-ness and
                // type, and it may rename the mappings it finds. The mapping list is copied to an
                // array once per description.
                var input = GetMappingForInput(mappings.ToArray(), dd);

                //Not worried about nulls, it's all available elsewhere in the step data for forms to see.
                retVal.Add((dd, input));
            }

            return retVal;
        }

        public static IInputMapping GetMappingForInput(IInputMapping[] mapping, Mapping.DataDescription data)
        {            
            if (mapping == null || data == null)
            {
                return null;
            }

            // Try to match perfect first:
            foreach (IInputMapping mapData in mapping)
            {
                if (mapData.InputDataName == data.Name &&
                    mapData.InputDataIsList == data.IsList)
                {                    
                    // The type can match either by its short name or by the name GetTypeName
                    // returns. Data with no type matches only an empty type name.
                    if (mapData.InputDataTypeName== (data.Type == null ? String.Empty : data.Type.Name) ||
                        mapData.InputDataTypeName == (data.Type == null ? String.Empty : data.Type.GetTypeName()))
                    {
                        return mapData;
                    }
                }
            }

            // Should `try to match imperfect`, via case insensitive check.
            foreach (var mapData in mapping)
            {
                if ((mapData.InputDataName ?? "").Equals(data.Name ?? "", StringComparison.InvariantCultureIgnoreCase) && mapData.InputDataIsList == data.IsList)
                {
                    if (mapData.InputDataTypeName == (data.Type == null ? String.Empty : data.Type.Name) ||
                        mapData.InputDataTypeName == (data.Type == null ? String.Empty : data.Type.GetTypeName()))
                    {
                        // Normalize the name to be the same, this allows for an input to not be lost by case sensitive.
                        mapData.InputDataName = data.Name;
                        return mapData;
                    }
                }
            }

            // Finally, match a mapping stored under the "Demo-" prefixed name.
            var data2 = mapping.FirstOrDefault(m => "Demo-" + data.Name == m.InputDataName);
            if (data2 != null)
            {
                data2.InputDataName = "Simulation-" + data.Name;
                return data2;
            }

            return null;
        }

        public static List<Mapping.DataDescription> GetAllFlowDataDescriptions(Flow f)
        {
            return GetAllFlowDataDescriptions(f, null, DataDescriptionType.Read, true);
        }

        public static List<Mapping.DataDescription> GetAllFlowDataDescriptions(Flow f, DataDescriptionType descriptionType)
        {
            return GetAllFlowDataDescriptions(f, null, descriptionType, true);
        }

        public static List<Mapping.DataDescription> GetAllFlowDataDescriptions(Flow f, FlowStep excludeStep, DataDescriptionType descriptionType = DataDescriptionType.Read, bool avoidDuplicates = true)
        {
            List<Mapping.DataDescription> results = new List<Mapping.DataDescription>();
            // f.Steps is used without a null check here, unlike in the methods above.
            foreach (FlowStep step in f.Steps)
            {
                if (step != excludeStep)
                {
                    // Any exception from one step is swallowed, so that step adds no data and the
                    // others are still gathered.
                    try
                    {
                        Mapping.DataDescription[] stepData = FlowUtilities.GetDataDescriptionsForStep(step, descriptionType);
                        if (stepData != null)
                        {

                            foreach (Mapping.DataDescription data in stepData)
                            {
                                // With avoidDuplicates, the first step in order that publishes a
                                // name wins. Checking takes a scan of the results for each item,
                                // so the cost grows with the square of the count.
                                if (!avoidDuplicates || results.FirstOrDefault(od => od.Name == data.Name) == null)
                                {
                                    results.Add(data);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Some steps can't be configured	
                    }
                }
            }
            return results;
        }

        public static Mapping.DataDescription[] GetOutputDataDescriptionsForStep(FlowStep step)
        {
            List<Mapping.DataDescription> descriptions = new List<Mapping.DataDescription>();

            // Reading OutputMapping can initialize the mappings, as noted in GetMappingForOutput.
            foreach (IOutputMapping mapping in step.OutputMapping ?? new IOutputMapping[0])
            {
                // This only includes output data from a mapping - since it's outgoing, it includes
                // flow output and flow input.
                descriptions.AddRange(mapping.GetDataDescriptionForOutput());
            }

            return descriptions.ToArray();
        }

        /// <summary>
        /// This method flushes the cached steps and sub outcome data for the thread.  
        /// This should be done on (Or inside) place where you change published data.
        /// </summary>
        public static void ClearCachedLookups()
        {
            //Drop the caches for this thread; they are rebuilt on the next lookup.
            //Garbage collection will do the cleanup, unless the data is still referenced somewhere.
            cachedLookupsByFlow.Value = null;
            cachedMappingLookupsByFlow.Value = null;
        }

        /*
         * Per-thread caches, keyed by flow, of the output descriptions of each step outcome
         * and of the output mappings found for each of those descriptions.
         */

        internal static ThreadVariable<SyncDictionary<Flow, SyncDictionary<string, Mapping.DataDescription[]>>> cachedLookupsByFlow = new ThreadVariable<SyncDictionary<Flow, SyncDictionary<string, Mapping.DataDescription[]>>>("cachedLookupsForStep");
        /// <summary>
        /// ThreadVariable gives each thread its own copy. The caches are only shared by code
        /// running on the same thread.
        /// </summary>
        internal static ThreadVariable<SyncDictionary<Flow, SyncDictionary<string, IOutputMapping>>> cachedMappingLookupsByFlow = new ThreadVariable<SyncDictionary<Flow, SyncDictionary<string, IOutputMapping>>>("cachedMappingLookupsForStep");
        /// <summary>
        /// This shared empty array is stored as the cached value for outcomes that have no data, so
        /// it must never be written to.
        /// </summary>
        private static Mapping.DataDescription[] empty = new Mapping.DataDescription[0];


        public static FlowStep GetFlowStepToEditInputs(Flow flow, string stepId = null)
        {
            FlowStep retVal = null;
            if (flow != null)
            {
                if (String.IsNullOrEmpty(stepId))
                {
                    // With no step id, the first StartStep is used. A null flow, or a flow with no
                    // match, gives null.
                    retVal = flow.GetStepsOfType(typeof(StartStep)).FirstOrDefault();
                }
                else
                {
                    retVal = flow.GetStepById(stepId);
                }
            }

            return retVal;
        }

        public static IEnumerable<Mapping.DataDescription> SanitizeDataDescriptions(this IEnumerable<Mapping.DataDescription> dataDescriptions)
        {
            // This drops null descriptions and those with a null or empty name. The filter is
            // lazy, so it runs each time the result is enumerated.
            return dataDescriptions.Where(dd => dd != null && !String.IsNullOrEmpty(dd.Name));
        }
    }
}
