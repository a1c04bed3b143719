using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Engine for running a Rule Set element using test/sample data (aka "Sampling")
    /// </summary>
	public static class RuleSetSamplingEngine
	{
		private const string EXCEPTION_KEY_NAME = "Exception";
		
		/// <summary>
		/// Runs the rule set flow with a set of test data
		/// </summary>
		public static RuleSetSampleSetEvaluation RunSampleSet(string rulesetFolderId, string sampleSetProviderId, string instanceId)
		{
			// Measured in UTC so the duration given to Summarize is not affected by local clock
			// changes.
			DateTime timeStart = DateTime.UtcNow;
			FlowSetTemplateFolderData exten = null;

			AbstractEntity folderEntity = AbstractEntity.GetEntityById(rulesetFolderId);
			// When the extension data is not a FlowSetTemplateFolderData, exten stays null and the
			// later exten uses throw.
			if (folderEntity.ExtensionData is FlowSetTemplateFolderData)
			{
				exten = folderEntity.ExtensionData as FlowSetTemplateFolderData;
			}
			
            Flow runFlow = RuleSetUtility.GetRunFlow(rulesetFolderId);
            if (runFlow == null)
            { throw new Exception("Rule Set runnig flow is not found by Id: " + rulesetFolderId); }

			// Get the sample set provider
			ISampleSetDataProvider sampleSetProvider = exten.SampleSetProviders.FirstOrDefault(p => p.ID == sampleSetProviderId);
			if(sampleSetProvider == null){
				throw new Exception("Sample Set provider is not found by Id: " + sampleSetProviderId);
			}
			DataDefinition[] dataDefinitions = ProjectConversionService.GetDataDefinitionsFromDataDescriptions(runFlow.GetDeclaredInputData());
			ISample[] samples = sampleSetProvider.GetSampleList(dataDefinitions, null, 0);
			
            RuleSetSampleSetEvaluation results = new RuleSetSampleSetEvaluation();
            results.RuleSetId = rulesetFolderId;
            results.RuleFlowSetId = instanceId;

			//we are running all of the rule ids, set up a dictionary for tallying
			Dictionary<string, RuleSetSampleResult> tableResult = new Dictionary<string, RuleSetSampleResult>();
			// The flag stays set for the whole loop; it is reset and the cached config for the
			// folder cleared only after every sample has run.
			RuleSetEngine.IsSampling = true;

			//begin iteration of the sample records
			for (int i = 0; i < samples.Length; i++)
            {
                // A failure in one sample is counted on the results and the loop moves on, so one
                // bad sample does not stop the set.
                try
                {
                    DataPair[] data = sampleSetProvider.GetSampleDataById(samples[i].Id);

                    // Rule-set flows also get the instance id as a RuleFlowSetId input, added as
                    // an extra pair after the sample's own data.
                    if (exten.FlowSetType == FlowSetTemplateType.Parameterized)
                    {
                        var list = data.ToList();
                        list.Add(new DataPair("RuleFlowSetId", instanceId));
                        data = list.ToArray();
                    }

                    // The same dictionary is passed in and returned, so tallies build up across
                    // all samples.
                    tableResult = RunSampleData(runFlow.Id, data, samples[i].Id, samples[i].Name, tableResult);
                }
                catch (Exception e)
                {
                    results.CountException(e);
                }
			}
            
			RuleSetEngine.IsSampling = false;
            RuleSetEngine.ClearCachedConfigData(rulesetFolderId);

			results.Result = tableResult;
			// Summarize receives every sample, including those that threw, with the total wall
			// time.
			results.Summarize(samples.Length, DateTime.UtcNow - timeStart);

			return results;
		}
		
		//Method call for Flow executions
		static Dictionary<string, RuleSetSampleResult> RunSampleData(string runFlowId, DataPair[] data, string sampleId, string sampleName, Dictionary<string, RuleSetSampleResult> tableResult)
		{
			//ignore debug events for the flow we're about to run
			ClientEventsService.IgnoreClientEvents(() => {
				//Method call to the Existing Flow Execution Service
				FlowExecutionStateInstruction output = FlowExecutionService.StartFlowWithData(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), runFlowId, data, Guid.NewGuid().ToString(), false);
				//Get the return instructions and iterate over the outcomes
				if (output is FlowCompletedInstruction)
				{
					//return instructions
					FlowCompletedInstruction finalOutputInstruction = output as FlowCompletedInstruction;

					// Per-sample buffer: one rule can report several outcomes in one run, and
					// these are merged before the tally.
					Dictionary<string, RuleSetRunSampleResultsAggregation> aggregatedResults = new Dictionary<string, RuleSetRunSampleResultsAggregation>();
					// Results will be in finalOutputInstruction.ResultData
					// Iterate over outcomes
					
					foreach (DataPair p in finalOutputInstruction.ResultData ?? new DataPair[0])
					{
                        //We are looking for the data pair named Rule Set Result
						if (p.Name == "FlowRuleSetResult")
						{
							//tally up the results per the returned outcome elements
							foreach (AbstractFlowSetReturn result in p.OutputValue as AbstractFlowSetReturn[])
							{
                                //if the result Id is not in the collection, create a new RuleSetSampleResult
                                if (!tableResult.ContainsKey(result.Id))
                                {
                                    // The first result seen for a rule id sets its name and rule
                                    // type; later results for that id do not change them.
                                    RuleSetSampleResult newEntry = new RuleSetSampleResult();
                                    newEntry.EntityId = result.Id;
                                    newEntry.Name = result.Name;
                                    newEntry.RuleType = result.RuleType;
                                    newEntry.Result = new Dictionary<string, List<RuleSetRunSampleHistory>>();
                                    tableResult.Add(result.Id, newEntry);
                                }
                                //create a variable to compose the result value
                                string resultValue = result.EndedInException ? EXCEPTION_KEY_NAME : (result.Value == null ? string.Empty : result.Value.ToString());
                                // Repeats of a rule in one sample add their execution times and
                                // append values, so outcomes "A" and "B" become the key "A, B".
                                if(!aggregatedResults.ContainsKey(result.Id))
                                {
                                    aggregatedResults.Add(result.Id, new RuleSetRunSampleResultsAggregation{
                                        Duration = result.ExecutionTime, 
                                        Values = new List<string> { resultValue }
                                    });
                                } else {
                                    aggregatedResults[result.Id].Duration += result.ExecutionTime;
                                    aggregatedResults[result.Id].Values.Add(resultValue);
                                }  
							}
						}
					}

                    foreach (var aggregated in aggregatedResults)
                    {
                        // The joined values form the outcome key, so each distinct combination of
                        // results per sample is tallied on its own.
                        string key = string.Join(", ", aggregated.Value.Values.ToArray());
                        
                        // Every aggregated key was added to tableResult above, so this lookup
                        // always finds an entry.
                        if (!tableResult[aggregated.Key].Result.ContainsKey(key))
                        {   tableResult[aggregated.Key].Result.Add(key,new List<RuleSetRunSampleHistory>()); }
                        
                        tableResult[aggregated.Key].Result[key].Add(new RuleSetRunSampleHistory
                        {
                            SampleId = sampleId,
                            SampleName = sampleName,
                            Duration = aggregated.Value.Duration
                        });
                    }
				}
			});

			return tableResult;
		}
        
        static readonly Log Log = new Log("Rule Set Sampling Engine");
	}
}
