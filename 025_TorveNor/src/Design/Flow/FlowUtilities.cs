using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor;

using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.Security.Impersonation;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Design-time helpers over a flow's steps and mappings. Lookups made by AddDataForStep are
	/// cached per thread and per flow until ClearCachedLookups or RefreshCachedLookups drops them.
	/// </summary>
	public static class FlowUtilities
	{
		private static Log log = new Log("Flow Engine");

		/// <summary>
		/// Given a flow step, finds all data that the step provides.
		/// For a rule step the inputs of its rule are used.
		/// Data that can be null is returned as not nullable, and read only data that is not a constant is returned as writable.
		/// </summary>
		/// <returns>an array of DataDescriptions</returns>
		public static DataDescription[] GetDataDescriptionsForStep(AbstractFlowStep step, 
			DataDescriptionType descriptionType, bool includeFlowInput = true)
		{
			DataDescription[] results = null;

			if (step is FlowStep)
			{
				results = ((FlowStep)step).GetDataDescriptionsForStep(descriptionType, fillInMissingInputs: true, includeFlowInput: includeFlowInput);
			}
			else if (step is RuleStep)
			{
				if (descriptionType == DataDescriptionType.Write)
					results = new DataDescription[0];
				else
					results = ((RuleStep)step).Rule.GetFlowInputs();
			}

			// The loop only runs when at least one description can be null or is read-only
			// data that is not a constant.
			if (results != null && results.Any(dd => dd.CanBeNull || (dd.IsReadOnly && !Flow.IsConstantName(dd.Name))))
			{
				List<DataDescription> filteredResults = new List<DataDescription>();

				foreach (DataDescription d in results)
				{
					DataDescription result = d;
					
					if (result.CanBeNull)
					{
						// Changes are made on a clone so the step's or rule's own descriptions are
						// left untouched.
						result = result.CloneData();
						result.CanBeNull = false;
					}

					// Constants stay read only. Any other read-only data is offered as writable.
					if(result.IsReadOnly && !Flow.IsConstantName(result.Name))
					{
						result = result.CloneData();
						result.IsReadOnly = false;
					}
					
					filteredResults.Add(result);
				}

				results = filteredResults.ToArray();
			}


			// Null here means the step was neither a FlowStep nor a RuleStep. A step that provides
			// nothing returns an empty array instead.
			if (results == null)
				throw new InvalidOperationException("Unknown flow step type.");
			else
				return results;
		}
		/// <summary>
		/// Returns the data descriptions of the flow, or those below the given data path.
		/// </summary>
		public static DataDescription[] GetFlowDataDescription(Flow flow, DataDescriptionType descriptionType, string dataPath)
		{
			DataDescription[] allDegmentsDescriptions = GetAllFlowDataDescriptions(flow, descriptionType).ToArray();
			if (allDegmentsDescriptions == null || allDegmentsDescriptions.Length == 0)
				//If designer doesn't do so then Data Segment will not be listed in Output Mapping node
				return new DataDescription[] { };

			if (String.IsNullOrEmpty(dataPath))
				return allDegmentsDescriptions;

			else
			{
				// The path must resolve to a readable description before anything below it is
				// returned. An unknown path gives an empty array, not null.
				DataDescription dataDescription = DataUtilities.GetDataDescription(allDegmentsDescriptions, dataPath, DataDescriptionType.Read);

				if(dataDescription == null)
					return new DataDescription[] { };

				DataDescription[] dataModelDescriptions = DataUtilities.GetDataDescriptions(allDegmentsDescriptions, dataPath, descriptionType, true) ?? new DataDescription[] { };                     
				return dataModelDescriptions;
			}
		}
		/// <summary>
		/// Returns all fs that use the given data name as an input
		/// </summary>
		public static FlowStep[] GetStepsUsingDataAsInput(Flow f, string dataName)
		{
			List<FlowStep> results = new List<FlowStep>();

			if( f.Steps != null )
			{
				// go over each one and see
				foreach( FlowStep fs in f.Steps )
				{
					foreach( IInputMapping mapping in fs.InputMapping ?? new IInputMapping[] {} )
					{
						if( mapping.UsesData(dataName))
						{
							results.Add(fs);
							// Stop after the first match so each step is listed once, however many
							// of its mappings use the name.
							break;
						}
					}
				}
			}

			return results.ToArray();
		}
		/// <summary>
		/// Returns all fs that use the given data name as an ouput
		/// </summary>
		public static FlowStep[] GetStepsUsingDataAsOutput(Flow f, string dataName)
		{
			List<FlowStep> results = new List<FlowStep>();

			if( f.Steps != null )
			{
				// go over each one and see
				foreach( FlowStep fs in f.Steps )
				{
					foreach( IOutputMapping mapping in fs.OutputMapping ?? new IOutputMapping[] {} )
					{
						if( mapping.UsesData(dataName))
						{
							results.Add(fs);
							break;
						}
					}
				}
			}

			return results.ToArray();
		}

		/// <summary>
		/// Renames the input data item that is the flow inputs
		/// Renames all data mappings that use the old name to the new name
		/// </summary>
		public static void RenameData(Flow f, string oldName, string newName)
		{
			// update any data that is an input to the flow itself
			if( ArrayUtilities.IsNotEmpty(f.GetFlowInputs()) )
			{
				foreach( DataDescription ddx in f.GetFlowInputs() )
				{
					// The name itself or a path below it is renamed, and only the leading part
					// is replaced. For example, renaming "Order" to "Sale" turns
					// "Order.OrderId" into "Sale.OrderId", and "Orders" is left as it is.
					if( ddx.Name != null
						&& (ddx.Name == oldName || ddx.Name.StartsWith(oldName + ".")) )
					{
						ddx.Name = newName + ddx.Name.Substring(oldName.Length);
					}
				}
			}

			// go thru each mapping in each step and change the name
			RenameMappings(f,oldName, newName);
		}

		/// <summary>
		/// Passes the rename to every input and output mapping of every step. Each mapping decides
		/// for itself whether the old name applies.
		/// </summary>
		public static void RenameMappings(Flow f, string oldName, string newName)
		{
			if( f.Steps != null )
			{
				foreach( FlowStep fs in f.Steps )
				{
					foreach( IOutputMapping mapping in fs.OutputMapping ?? new IOutputMapping[] {} )
					{
						mapping.ChangeDataName(oldName, newName);
					}

					foreach( IInputMapping mapping in fs.InputMapping ?? new IInputMapping[] {} )
					{
						mapping.ChangeDataName(oldName, newName);
					}
				}
			}
		}

		/// <summary>
		/// Given the step and the output, returns the mapping. If that mapping doesnt exist, attempts to generate it.
		/// If the mapping still cant exist, then this returns null
		/// </summary>
		public static IOutputMapping GetMappingForOutput(FlowStep step, string scenarioName, DataDescription data, bool createMappings = true)
		{
			// get the existing mappings
			IOutputMapping[] mappings = null;
			// Reading OutputMapping may generate mappings. GetMappingsWithoutProcessing does not.
			if( createMappings )
				mappings = step.OutputMapping;
			else
				// skip generation, used for deferred processing
				mappings = step.GetMappingsWithoutProcessing();

			if( mappings != null )
			{
				foreach( IOutputMapping map in mappings )
				{
					// A match needs all four fields to agree: scenario, name, list flag and type
					// name. A null type is compared as an empty string.
					if( map.OutputScenarioName == scenarioName
						&& map.OutputDataName == data.Name
						&& map.OutputDataIsList == data.IsList
						&& map.OutputDataTypeName == (data.Type == null ? string.Empty : data.Type.Name))
					{
						return map;
					}
				}
			}

			// does not exist, so cant return this
			return null;
		}
		
		/// <summary>
		/// Drops the cached outputs and mappings for each outcome of this step so they are rebuilt
		/// on the next AddDataForStep. It does nothing if both caches were cleared on this thread.
		/// </summary>
		internal static void RefreshCachedLookups(FlowStep step)
		{
			if( cachedLookupsByFlow.Value == null && cachedMappingLookupsByFlow.Value == null)
				return;

			SyncDictionary<string, DataDescription[]> cachedLookups = null;
			
			// Only one of the two caches is checked for null above, so this assumes both were
			// created together, as AddDataForStep does.
			if( !cachedLookupsByFlow.Value.TryGetValue(step.Flow, out cachedLookups) )
			{
				cachedLookups = new SyncDictionary<string, DataDescription[]>();
				cachedLookupsByFlow.Value[step.Flow] = cachedLookups;
			}

			SyncDictionary<string, IOutputMapping> cachedMappings = null;
			
			if( !cachedMappingLookupsByFlow.Value.TryGetValue(step.Flow, out cachedMappings) )
			{
				cachedMappings = new SyncDictionary<string, IOutputMapping>();
				cachedMappingLookupsByFlow.Value[step.Flow] = cachedMappings;
			}

			foreach( OutcomeScenarioData od in step.OutcomeScenarios ?? new OutcomeScenarioData[] {})
			{
				// need keys
				string key = (step.Flow == null ? "" : step.Flow.Id)+"|"+step.Id+od.ExitPointName;

				if( cachedLookups != null && cachedLookups.ContainsKey(key))
					cachedLookups.Remove(key);

				if( cachedMappings != null )
				{
					foreach( DataDescription dd in od.OutputData ?? new DataDescription[] {})
					{
						string jKey = key + dd.Name;
						// remove the mapping means it is regenerated next time
						if( cachedMappings.ContainsKey(jKey))
							cachedMappings.Remove(jKey);
					}
				}
			}
		}
		
		/// <summary>
		/// Adds the data that comes out of the given outcome of a step, using cached DataDescription[] and mappings
		/// </summary>
		internal static void AddDataForStep(bool createMappings, Dictionary<string, DataDescription> descriptions, FlowStep.FlowStepPathData input)
		{
			// The caches are per thread, so each thread creates its own on first use.
			if( cachedLookupsByFlow.Value == null )
				cachedLookupsByFlow.Value = new SyncDictionary<Flow,SyncDictionary<string, DataDescription[]>>();

			if( cachedMappingLookupsByFlow.Value == null )
				cachedMappingLookupsByFlow.Value = new SyncDictionary<Flow,SyncDictionary<string, IOutputMapping>>();

			DataDescription[] result = null;

			// The flow id and step id are separated by a bar, and the outcome name is appended
			// with no separator. A missing flow gives an empty id.
			string key = (input.Step.Flow == null ? "" : input.Step.Flow.Id)+"|"+input.Step.Id+input.OutcomeName;

			SyncDictionary<string, DataDescription[]> cachedLookups = null;
			
			if( !cachedLookupsByFlow.Value.TryGetValue(input.Step.Flow, out cachedLookups) )
			{
				cachedLookups = new SyncDictionary<string, DataDescription[]>();
				cachedLookupsByFlow.Value[input.Step.Flow] = cachedLookups;
			}

			SyncDictionary<string, IOutputMapping> cachedMappings = null;
			
			if( !cachedMappingLookupsByFlow.Value.TryGetValue(input.Step.Flow, out cachedMappings) )
			{
				cachedMappings = new SyncDictionary<string, IOutputMapping>();
				cachedMappingLookupsByFlow.Value[input.Step.Flow] = cachedMappings;
			}

			
			if( cachedLookups == null
				|| !cachedLookups.TryGetValue(key, out result) )
			{
				// hasn't been cached so get these assuming they exist
				OutcomeScenarioData od = GetOutcomeScenarioByName(input.Step, input.OutcomeName, false);
				
				result = od == null ? null : od.OutputData;
					
				// A missing outcome is cached as the shared empty array so it is not looked up
				// again. It is cached whether or not mappings were created.
				cachedLookups[key] = result ?? empty;
			}
			
			if( result != null && result.Length > 0 )
			{
				// each of these dds represent something that will come out of this outcome
				foreach( DataDescription dataDD in result )
				{
					string jKey = key+dataDD.Name;

					IOutputMapping mapping = null;
					// we have the DDs so let's get the mappings
					if( cachedMappings.ContainsKey(jKey) )
					{
						mapping = cachedMappings[jKey];
					}
					else
					{
						mapping = GetMappingForOutput(input.Step,
							input.OutcomeName,
							dataDD, createMappings);

						// Only mappings that were found are cached. A miss is tried again on every
						// call.
						if( mapping != null )
						{
							cachedMappings[jKey] = mapping;
						}
					}

					if( mapping != null )
					{
						DataDescription[] dds = mapping.GetDataDescriptionForOutput();
						// get the DDs for the mapping
						foreach( DataDescription dd in dds )
						{
							// skip the deeply nested ones, we would require parent
							if( String.IsNullOrEmpty(dd.NestedVariableName)
								|| (!dd.NestedVariableName.Contains('.') ||
									!dd.NestedVariableName.Contains('[') ))
							{
								// output data here
								string name = dd.Name;
								
								if( String.IsNullOrWhiteSpace(name) )
								{
									continue;
								}

								// already in there, check for type collision
								DataDescription dup;
								// When a name appears again, the first description is kept. A type
								// or list mismatch is only logged, and the kept entry is widened
								// to nullable or read only if either side is.
								if( descriptions.TryGetValue(name, out dup) )
								{
									// check that the types match
									if( !SelveNo.AreTheSame(dd.Type, dup.Type) ||
										dd.IsList != dup.IsList )
									{
										log.WarnFilteredForDuplicates("Datatypes do not match between two flow steps: {0} ({1} vs {2})", 
											name, dd.Type.FormatName(dd.IsList),dup.Type.FormatName(dup.IsList));
									}

									if( dd.CanBeNull != dup.CanBeNull )
									{
										// mark it can be null
										dup.CanBeNull = true;
									}

									if( dd.IsReadOnly != dup.IsReadOnly )
										dup.IsReadOnly = true;
								}
								else
								{
									// add it to the list
									descriptions[name] = dd;
								}

							}
						}
					}
				}

				
			}
		}

		/// <summary>
		/// Shortcut method for getting an outcome data
		/// </summary>
		public static OutcomeScenarioData GetOutcomeScenarioByName(FlowStep step, string name, bool throwExceptionOnNotFound = true)
		{
			// find the scenario with the given name - we could use a lookup dictionary, BUT, then it'd have to be rebuilt every time
			// and it's unlikely that there are more than a small handful per step anyway
			foreach( OutcomeScenarioData scenario in step.OutcomeScenarios ?? new OutcomeScenarioData[] {} )
			{
				// Null scenarios are skipped, and the first one with a matching exit point name
				// wins.
				if( scenario != null
					&& scenario.ExitPointName == name )
					return scenario;
			}

			if( throwExceptionOnNotFound )
				throw new InvalidOperationException(String.Format("Outcome '{0}' not found for step '{1}'.", name, step.Name));

			return null;
		}

		public static IInputMapping GetMappingForInput(IInputMapping[] mapping, string name)
		{
			if( mapping == null || name == null )
				return null;

			// find the right mapping
			foreach( IInputMapping map in mapping )
			{
				// these match exactly and completely
				if( map.InputDataName == name )
					return map;
			}

			// find the right mapping - by case insensitive
			// this was added because previous ways of naming these mappings might have been off (different case)
			// SQL is often case insensitive so these renames should certainly continue to work
			foreach( IInputMapping map in mapping )
			{
				// A case-insensitive match also rewrites the mapping's name to the requested
				// spelling, so the next lookup matches exactly.
				if( (map.InputDataName ?? "").Equals(name, StringComparison.InvariantCultureIgnoreCase) )
				{
					// Added for SQL. Can't guess which case is correct. Setting the mapping name to match.
					map.InputDataName = name;
					return map;
				}
			}

			return null;
		}

		public static DataDescription GetDataDescriptionForInput(DataDescription[] dd, IInputMapping input)
		{
			if( dd == null || input == null )
				return null;

			// find the right dd
			DataDescription result = dd.FirstOrDefault(d => d.Name == input.InputDataName);

			if( result != null )
				return result;

			// try case insensitive
			result = dd.FirstOrDefault(d => (d.Name ?? "").Equals(input.InputDataName ?? "", StringComparison.InvariantCultureIgnoreCase));

			// A case-insensitive match makes the mapping take the description's spelling.
			if( result != null )
				// fix the name
				input.InputDataName = result.Name;

			return result;
		}

		/// <summary>
		/// Returns the Input Mapping in the mappings array that conresponds exactly to the given DataDescription
		/// This is used by the DataDescription ProvideCompletionData since DDs are fed into each scenario with the 
		/// exact same ID.
		/// </summary>
		public static IInputMapping GetMappingForInput(IInputMapping[] mapping, DataDescription data)
		{
			if( mapping == null || data == null )
				return null;

			// find the right mapping
			foreach( IInputMapping map in mapping )
			{
				// these match exactly and completely
				if( map.InputDataName == data.Name
					&& map.InputDataIsList == data.IsList
					&& (map.InputDataTypeName == (data.Type == null ? string.Empty : data.Type.Name) || map.InputDataTypeName == (data.Type == null ? string.Empty : data.Type.GetTypeName())) )
				{
					return map;
				}
			}

			// find the right mapping - by case insensitive
			foreach( IInputMapping map in mapping )
			{
				if( (map.InputDataName ?? "").Equals(data.Name ?? "", StringComparison.InvariantCultureIgnoreCase)
					&& map.InputDataIsList == data.IsList
					&& (map.InputDataTypeName == (data.Type == null ? string.Empty : data.Type.Name) || map.InputDataTypeName == (data.Type == null ? string.Empty : data.Type.GetTypeName())))
				{
					map.InputDataName = data.Name;
					return map;
				}
			}

			// support demo config for backwards compat.
			IInputMapping demoInput = mapping.FirstOrDefault(m => "Demo-" + data.Name == m.InputDataName);

			if( demoInput != null )
			{
				demoInput.InputDataName = "Simulation-" + data.Name;
				return demoInput;
			}

			return null;
		}

		public static List<DataDescription> GetAllFlowDataDescriptions(Flow f)
		{
			return GetAllFlowDataDescriptions(f, null);
		}

		public static List<DataDescription> GetAllFlowDataDescriptions(Flow f, DataDescriptionType descriptionType)
		{
			return GetAllFlowDataDescriptions(f, null, descriptionType);
		}

		/// <summary>
		/// Get all the data descriptions in the flow - excluding the data in a specific step
		/// </summary>
		/// <param name="excludeStep">The step to exclude, or null to avoid it</param>
		public static List<DataDescription> GetAllFlowDataDescriptions(Flow f, FlowStep excludeStep, DataDescriptionType descriptionType= DataDescriptionType.Read, bool avoidDuplicates = true)
		{
    		// Steps keep their order, and with avoidDuplicates the first step to give a name wins.
    		// f.Steps must not be null.
    		List<DataDescription> outputData = new List<DataDescription>();
			foreach (FlowStep step in f.Steps)
			{
				if (step == excludeStep)
				{
					continue;
				}

				// A step that fails to describe its data is skipped without a trace, including an
				// unknown step type.
				try
				{
					DataDescription[] ddOfStep = GetDataDescriptionsForStep(step, descriptionType);

					if (ddOfStep != null)
					{
						foreach (DataDescription d in ddOfStep)
						{
							if (avoidDuplicates)
							{
								DataDescription overriden = outputData.FirstOrDefault(od => od.Name == d.Name);
								
								if (overriden != null)
								{
									continue;
								}
							}
							outputData.Add(d);
						}
					}
				}
				catch
				{
				}
			}
			return outputData;
		}

		
		public static DataDescription[] GetOutputDataDescriptionsForStep(FlowStep step)
		{
			List<DataDescription> results = new List<DataDescription>();

			foreach( IOutputMapping map in step.OutputMapping ?? new IOutputMapping[] {} )
			{
				results.AddRange(map.GetDataDescriptionForOutput());
			}

			return results.ToArray();
		}

		/// <summary>
		/// Clears the local cache of outcomes.
		/// </summary>
		public static void ClearCachedLookups()
		{
			// ensure that the next call is fresh data
			cachedLookupsByFlow.Value = null;
			cachedMappingLookupsByFlow.Value = null;
		}

		// This causes threads to retrieve the DDs it has correctly mapped from every exit point of a step
		internal static ThreadVariable<SyncDictionary<Flow, SyncDictionary<string, DataDescription[]>>> cachedLookupsByFlow = new ThreadVariable<SyncDictionary<Flow, SyncDictionary<string, DataDescription[]>>>("cachedLookupsForStep");
		internal static ThreadVariable<SyncDictionary<Flow, SyncDictionary<string, IOutputMapping>>> cachedMappingLookupsByFlow = new ThreadVariable<SyncDictionary<Flow, SyncDictionary<string, IOutputMapping>>>("cachedMappingLookupsForStep");
		
		/// <summary>
		/// Shared sentinel for outcomes that could not be found. It must never be modified.
		/// </summary>
		static DataDescription[] empty = new DataDescription[0];
	}
}
