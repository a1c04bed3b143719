/*
 * Works like the result context registrator, but adds a fifth id segment holding a result name.
 * Its provider narrows the truth table row's Output Overrides branch to the single entry matching
 * "Specified" plus that name.
 */
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using System;

namespace TorveNor.Design.Flow.Service
{
    public class RuleSpecifiedResultContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string RuleEditSpecifiedResultPrefix
        {
            get
            {
                return "RULE_EDIT_SPECIFIED_RESULT";
            }
        }

        /// <summary>
        /// A null or empty result name throws before the session is read. The step must exist and
        /// be an AllGroup container. Any provider already registered under the id is removed, so
        /// the next resolve builds a fresh one.
        /// </summary>
        public static string GetEditSpecifiedContextId(string ruleSessionId, string ruleStepId, string resultName)
        {
            if (string.IsNullOrEmpty(resultName))
            {
                throw new ArgumentNullException("resultName");
            }
            Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);
            RuleStep ruleStep = rule.GetStepById(ruleStepId);
            if (ruleStep == null)
            {
                throw new ArgumentException("Rule step not found.", "ruleStepId");
            }
            if (ruleStep.StepType != RuleStepType.AllGroup)
            {
                throw new ArgumentException("Rule step is not a truth table row container.", "ruleStepId");
            }

            string id = RuleEditSpecifiedResultPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + ruleStepId + "|" + resultName;

            //New context provider is registered each time, so we need to unregister old provider first
            //Without this behavior changes to the rule are not reflected in the result part of the truth table row
            if (ContextProviderRegistration.IsRegistered(id))
            {
                ContextProviderRegistration.UnregisterProvider(id);
            }
            return id;
        }

        public bool ContainsKey(string id)
        {
            return id.StartsWith(RuleEditSpecifiedResultPrefix + "|");
        }

        /// <summary>
        /// Exactly five parts are required, so a result name containing '|' is rejected. The rule
        /// id segment is ignored, and the rule is taken from the session.
        /// </summary>
        public IContextProvider RegisterContextProvider(string id)
        {
            string[] split = id.Split('|');
            if (split.Length != 5)
            {
                throw new LoggedException("Wrong ID format");
            }
            string sessionId = split[1];
            _ = split[2];
            string ruleStepId = split[3];
            string specifiedResultName = split[4];
            Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(sessionId, true);
            RuleStep step = rule.GetStepById(ruleStepId);
            RuleSpecifiedResultContextProvider provider = new RuleSpecifiedResultContextProvider(rule, step, specifiedResultName);
            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);
            return provider;
        }
    }

    public class RuleSpecifiedResultContextProvider : RuleContextProvider
    {
        private readonly Rule rule;
        private readonly RuleStep step;
        private readonly string resultName;

        public RuleSpecifiedResultContextProvider(Rule rule, RuleStep step, string resultName) : base(rule)
        {
            this.step = step;
            this.rule = rule;
            this.resultName = resultName;
            Build();
        }

        private void Build()
        {
            RemoveChildContexts();
            MappingConsumerContextProvider consumerProvider = new MappingConsumerContextProvider(step, true);
            FilteredContextProvider resultsProvider = new FilteredContextProvider(
                (IContextProvider provider, string[] path) =>
                {
                    // The first segment must be Output Overrides. A one-segment path, the group
                    // itself, always passes. Deeper paths pass only when their second segment
                    // equals "Specified " plus the result name, passed through
                    // SplitCamelCaseString. So ["Output Overrides"] is shown, while ["Inputs"] or
                    // an empty path is hidden.
                    return (path.Length >= 1 && path[0] == "Output Overrides")
                        && (path.Length <= 1 || (path[1] == StringUtils.SplitCamelCaseString($"Specified {resultName}", true)));
                },
                consumerProvider,
                false
                );
            AddProvider(resultsProvider);
        }
    }
}
