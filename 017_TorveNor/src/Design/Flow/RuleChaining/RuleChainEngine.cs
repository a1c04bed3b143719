using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.RuleChaining
{
    /// <summary>
    /// Runs rule chains and tells what they need and produce. A rule chain is a flow of input data
    /// steps and decision steps: the input steps declare the inputs, each decision step produces
    /// facts from the inputs and facts connected into it.
    /// </summary>
    public static class RuleChainEngine
    {
        public static bool RuleChainExists(string ruleChainId)
        {
            if (string.IsNullOrWhiteSpace(ruleChainId))
                return false;
            try
            {
                return FlowEngine.GetFlow(ruleChainId) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Every fact the chain's decision steps produce, once per name.
        /// </summary>
        public static DataDescription[] GetFactsFromRuleChain(string ruleChainId)
        {
            Flow chain = FlowEngine.GetFlow(ruleChainId);
            return Distinct(GetDecisionSteps(chain).SelectMany(s => GetFacts(s)));
        }

        public static string[] GetFactNamesFromRuleChain(string ruleChainId)
        {
            return GetFactsFromRuleChain(ruleChainId).Select(f => f.Name).ToArray();
        }

        /// <summary>
        /// Every input the chain's input data steps declare, once per name.
        /// </summary>
        public static DataDescription[] GetAllRuleChainInputs(string ruleChainId)
        {
            return GetAllRuleChainInputs(FlowEngine.GetFlow(ruleChainId));
        }

        /// <summary>
        /// Every input the input data steps of the given chain declare, once per name; for a chain
        /// being edited, whose steps are not stored yet.
        /// </summary>
        public static DataDescription[] GetAllRuleChainInputs(Flow chain)
        {
            if (chain == null)
                return new DataDescription[0];
            return Distinct((chain.GetStepsOfType(typeof(RuleChainBaseInputDataStep)) ?? new FlowStep[0]).SelectMany(s => GetDeclaredInputs(s)));
        }

        /// <summary>
        /// The inputs the given facts are worked out from: those of the input data steps found
        /// going back from the decision steps that produce the facts.
        /// </summary>
        public static DataDescription[] GetRuleChainInputsForFacts(string ruleChainId, string[] facts)
        {
            Flow chain = FlowEngine.GetFlow(ruleChainId);
            return Distinct(GetStepsForFacts(chain, facts)
                .Where(s => s.WrappedStep is RuleChainBaseInputDataStep)
                .SelectMany(s => GetDeclaredInputs(s)));
        }

        /// <summary>
        /// The given facts together with every fact they are worked out from.
        /// </summary>
        public static DataDescription[] GetAllRuleChainInputsForFacts(string ruleChainId, string[] facts)
        {
            Flow chain = FlowEngine.GetFlow(ruleChainId);
            return Distinct(GetStepsForFacts(chain, facts)
                .Where(s => s.WrappedStep is AbstractRuleChainBaseDecisionStep)
                .SelectMany(s => GetFacts(s)));
        }

        /// <summary>
        /// Runs the whole chain over the data and returns the facts it produced. When inputs of the
        /// chain are not supplied nothing runs, and the one value returned lists those inputs.
        /// </summary>
        public static DataPair[] RunRuleChain(string ruleChainId, DataPair[] data)
        {
            data = data ?? new DataPair[0];
            DataDescription[] notSupplied = GetNotSupplied(GetAllRuleChainInputs(ruleChainId), data);
            if (notSupplied.Length > 0)
                return new DataPair[] { new DataPair(RuleChaining.RunRuleChain.NOT_SUPPLIED_INPUTS_NAME, notSupplied) };

            return Run(ruleChainId, data);
        }

        /// <summary>
        /// Runs the chain for the given facts and returns those facts and the facts they are worked
        /// out from. When inputs they need are not supplied nothing runs, and the one value
        /// returned lists those inputs.
        /// </summary>
        public static DataPair[] RunRuleChainForFacts(string ruleChainId, DataPair[] data, string[] facts)
        {
            data = data ?? new DataPair[0];
            DataDescription[] notSupplied = GetNotSupplied(GetRuleChainInputsForFacts(ruleChainId, facts), data);
            if (notSupplied.Length > 0)
                return new DataPair[] { new DataPair(RuleChaining.RunRuleChain.NOT_SUPPLIED_INPUTS_NAME, notSupplied) };

            string[] wanted = GetAllRuleChainInputsForFacts(ruleChainId, facts).Select(f => f.Name).ToArray();
            return Run(ruleChainId, data).Where(d => wanted.Contains(d.Name)).ToArray();
        }

        /// <summary>
        /// Runs the chain as a synchronous flow. Its result holds the data the chain added, without
        /// the inputs.
        /// </summary>
        private static DataPair[] Run(string ruleChainId, DataPair[] data)
        {
            Flow chain = FlowEngine.GetFlow(ruleChainId);
            PrimaryFlowTrackingData trackingData = new PrimaryFlowTrackingData(chain.Id, Guid.NewGuid().ToString());
            trackingData.IsRunningSync = true;
            PrimaryFlowTrackingData ran = FlowEngine.Start(chain, new FlowStateData(data), false, trackingData.FlowTrackingID, null, false, new DataPair[0], trackingData);

            if (ran.Result is ExceptionResult exceptionResult)
                throw new Exception("Exception running rule chain " + chain.Name, exceptionResult.ExceptionObject);

            string[] inputNames = data.Select(d => d.Name).ToArray();
            CompletedResult completed = ran.Result as CompletedResult;
            if (completed != null && completed.Results.Length > 0)
                return completed.Results[0].ResultData.Where(d => !inputNames.Contains(d.Name)).ToArray();

            // Without a result yet, the facts are read from the flow data.
            return (ran.LastFlowStateData?.ToDataPairs() ?? new DataPair[0]).Where(d => !inputNames.Contains(d.Name)).ToArray();
        }

        /// <summary>
        /// The steps the given facts depend on: the decision steps producing them and every step
        /// connected into those, back to the input data steps.
        /// </summary>
        private static FlowStep[] GetStepsForFacts(Flow chain, string[] facts)
        {
            facts = facts ?? new string[0];
            var found = new List<FlowStep>();
            var toVisit = new Queue<FlowStep>(GetDecisionSteps(chain).Where(s => GetFacts(s).Any(f => facts.Contains(f.Name))));
            while (toVisit.Count != 0)
            {
                FlowStep step = toVisit.Dequeue();
                if (found.Any(s => s.Id == step.Id))
                    continue;
                found.Add(step);
                foreach (StepConnection connection in chain.GetInboundConnectionsFromStep(step) ?? new StepConnection[0])
                {
                    if (connection.FromStep != null)
                        toVisit.Enqueue(connection.FromStep);
                }
            }
            return found.ToArray();
        }

        private static FlowStep[] GetDecisionSteps(Flow chain)
        {
            return chain.GetStepsOfType(typeof(AbstractRuleChainBaseDecisionStep)) ?? new FlowStep[0];
        }

        private static DataDescription[] GetFacts(FlowStep step)
        {
            return (step.WrappedStep as AbstractRuleChainBaseDecisionStep)?.GetOutputData() ?? new DataDescription[0];
        }

        /// <summary>
        /// What an input data step declares is what each of its outcomes carries out.
        /// </summary>
        private static DataDescription[] GetDeclaredInputs(FlowStep step)
        {
            var inputStep = step.WrappedStep as RuleChainBaseInputDataStep;
            var outcomes = inputStep?.OutcomeScenarios ?? new OutcomeScenarioData[0];
            return outcomes.SelectMany(o => o.OutputData ?? new DataDescription[0]).ToArray();
        }

        private static DataDescription[] GetNotSupplied(DataDescription[] inputs, DataPair[] data)
        {
            return inputs.Where(i => !data.Any(d => d.Name == i.Name)).ToArray();
        }

        private static DataDescription[] Distinct(IEnumerable<DataDescription> descriptions)
        {
            return descriptions.Where(d => d != null).GroupBy(d => d.Name).Select(g => g.First()).ToArray();
        }
    }
}
