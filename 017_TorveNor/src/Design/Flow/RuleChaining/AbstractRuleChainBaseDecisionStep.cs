/*
 * Runs a decision rule when the step starts and can cache its output per combination of chosen
 * input values. Start reads the flow tracking data and builds a key from the ForInputs values. On
 * a cache hit it completes the step at once; otherwise it calls the subclass's RunRule, checks
 * that every non-nullable output of the first outcome scenario has a value, caches the results and
 * hands them to CompleteStep. Validation gathers the data names declared by upstream input-data
 * steps into AllInputs and keeps ForInputs in step with that list.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.RuleChaining
{
	[Writable]
	public abstract class AbstractRuleChainBaseDecisionStep : RuleChainBaseStep, IValidationSource
    {
        #region Caching
        /// <summary>
        /// Created on the first cached run in Start and keyed by the string from GetCacheKey;
        /// CacheTimeSpan is read only at that moment, so changing it later does not affect an
        /// existing cache.
        /// </summary>
        TimeBoundCache<string, ServiceLayer.Services.ContextData.DataPair[]> cacheResults;

        /// <summary>
        /// Appends "||" and a token for each input name in order: "Unset" for a null state value,
        /// the primary key for ORM entities, otherwise ToString. Inputs ["a","b"], with a holding
        /// an entity whose key is 5 and b null, give "||5||Unset".
        /// </summary>
        string GetCacheKey(AbstractFlowTrackingData trackingData, IEnumerable<string> inputs)
        {
            var sb = new System.Text.StringBuilder();
            
            // A null input list counts as empty, which yields an empty key, and Start then skips
            // both cache lookup and store.
            foreach (var input in inputs ?? new string[0])
            {
                var inputData = trackingData.LastFlowStateData[input];
                if (inputData == null)
                {
                    sb.Append("||" + "Unset");
                    continue;
                }
                // Entities go by primary key, so different instances of the same record produce
                // the same key.
                BaseORMEntity baseEntity = inputData as BaseORMEntity;
                if (baseEntity != null)
                {
                    sb.Append("||" + baseEntity.GetPrimaryKeyValue());
                } else
                {
                    sb.Append("||" + inputData.ToString());
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// When true, the required-output check in Start is skipped and the step completes even
        /// with null non-nullable outputs.
        /// </summary>
        [WritableValue]
        bool continueWithoutRequiredData = false;
        [WritableValue]
        bool cacheOutcomes = false;
        #endregion

        #region Abstract Methods
        protected override FlowStepShapeType GetShapeType()
        {
            return FlowStepShapeType.DMNDecision;
        }
        public abstract ServiceLayer.Services.ContextData.DataPair[] RunRule(StepStartData data, ServiceLayer.Services.ContextData.DataPair[] currentData);

        public abstract DataDescription[] GetOutputData();

        #endregion
        public override void Start(StepStartData data)
        {
            AbstractFlowTrackingData trackingData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            string key = "";
            
            ServiceLayer.Services.ContextData.DataPair[] results;
            if (this.cacheOutcomes)
            {
                if (cacheResults == null)
                {
                    cacheResults = new TimeBoundCache<string, ServiceLayer.Services.ContextData.DataPair[]>(CacheTimeSpan, CacheTimeSpan);
                }
                key = GetCacheKey(trackingData, ForInputs);
                // An empty key means no inputs were selected, so there is nothing to look up.
                if (!string.IsNullOrEmpty(key))
                {
                    var result = cacheResults[key];
                    // A stored null is treated as a miss and the rule runs again.
                    if (result != null)
                    {
                        CompleteStep(data, trackingData, result, this.OutcomePaths);
                        return; // ABORT EARLY
                    }
                }
            }
            results = this.RunRule(data, trackingData.LastFlowStateData.ToDataPairs());
            if (!continueWithoutRequiredData)
            {
                // Only the first outcome scenario's output descriptions are checked; with no
                // scenarios nothing is checked.
                foreach (var requiredData in OutcomeScenarios?.FirstOrDefault()?.OutputData ?? new DataDescription[0])
                {
                    if (requiredData.CanBeNull == false)
                    {
                        if (results.FirstOrDefault(r => r.Name == requiredData.Name)?.OutputValue == null)
                        {
                            // Leaves without caching or calling CompleteStep, so the step is not
                            // marked completed and no outcome is followed.
                            return;
                        }
                    }
                }
            }
            // Storing after the check keeps results that failed it out of the cache.
            if (this.cacheOutcomes && !string.IsNullOrEmpty(key))
            {
                cacheResults[key] = results;
            }
            CompleteStep(data, trackingData, results, this.OutcomePaths);
        }

        [PropertyClassification(499, "Continue Execution With No Rule Result", "Settings")]
        public bool ContinueWithoutRequiredData
        {
            get
            {
                return this.continueWithoutRequiredData;
            }
            set
            {
                this.continueWithoutRequiredData = value;
                this.OnPropertyChanged(nameof(ContinueWithoutRequiredData));
            }
        }

        [PropertyClassification(500, "Cache Rule Outcome", "Settings")]
        public bool CacheOutcomes
        {
            get
            {
                return this.cacheOutcomes;
            }
            set
            {
                this.cacheOutcomes = value;
                this.OnPropertyChanged(nameof(CacheOutcomes));
            }
        }

        /// <summary>
        /// Stored on the hosting FlowStep rather than in a field of this class.
        /// </summary>
        [PropertyClassification(501, "Cache Timespan", "Settings")]
        [Properties.PropertyHiddenByValue("CacheOutcomes", false, true)]
        public TimeSpan CacheTimeSpan
        {
            get
            {
                return this.FlowStep.CacheTimeSpan;
            }
            set
            {
                this.FlowStep.CacheTimeSpan = value;
            }
        }
        [WritableValue]
        string[] _forInputs;

        [PropertyClassification(503, "For Inputs", "Settings")]
        [Properties.PropertyHiddenByValue("CacheOutcomes", false, true)]
        [Properties.CheckboxListEditor("AllInputs", 500d)]
        public string[] ForInputs
        {
            get { return _forInputs; }
            set
            {
                _forInputs = value;
                OnPropertyChanged(nameof(ForInputs));
            }
        }

        /// <summary>
        /// Has no public setter; only GetValidationIssues fills it.
        /// </summary>
        [WritableValue]
        string[] _allInputs;
        [Properties.PropertyHidden]
        public string[] AllInputs
        {
            get
            {
                return _allInputs;
            }
        }
        

        /// <summary>
        /// The lock on this serializes concurrent recomputation of AllInputs and ForInputs.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            
            lock (this)
            {
                if (_allInputs == null) _allInputs = new string[0];
                if (_forInputs == null) _forInputs = new string[0];
                bool somethingChanged = false;
                List<string> collected = new List<string>();
                foreach (FlowStep.FlowStepPathData dataStep in this.FlowStep.GetStepsBeforeStep().Where(s => s.Step.WrappedStep is RuleChainBaseInputDataStep))
                {

                    foreach (PlaceholderData dataDef in (dataStep.Step.WrappedStep as RuleChainBaseInputDataStep).DataDefinitions)
                    {
                        // Keeps each data name once, in the order it was first seen across
                        // upstream steps.
                        if (collected.FirstOrDefault(i => i == dataDef.DataName) == null)
                        {
                            collected.Add(dataDef.DataName);
                        }
                    }
                }
                List<string> newInputs = new List<string>();
                foreach(var s in collected)
                {
                    // Only names that are absent from AllInputs set the flag, so removing an
                    // upstream input without adding one leaves both lists unchanged.
                    if (!_allInputs.Contains(s))
                    {
                        newInputs.Add(s);
                        somethingChanged = true;
                    }
                }
                if (somethingChanged)
                {
                    _allInputs = collected.ToArray();
                    List<string> stillValid = new List<string>();
                    // Keeps names already selected and auto-selects new ones, while names the user
                    // cleared stay cleared. With All [a,b], For [a] and collected [a,b,c], the new
                    // names are [c] and ForInputs becomes [a,c].
                    foreach(var s in collected)
                    {
                        if (this.ForInputs.Contains(s) || newInputs.Contains(s))
                        {
                            stillValid.Add(s);
                        }
                    }
                    this.ForInputs = stillValid.ToArray();
                    this.OnPropertyChanged("ForInputs");
                }
                return base.GetValidationIssues();
            }
        }
    }
}
