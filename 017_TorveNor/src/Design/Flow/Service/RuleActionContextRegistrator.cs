using System;
using TorveNor.Utilities;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Data.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Builds and resolves keys of the form RULE_ACTION|session|rule|action for editing one rule
    /// action that exposes its own context editor.
    /// </summary>
    public class RuleActionContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string RuleActionPrefix
        {
            get { return "RULE_ACTION"; }
        }

        /// <summary>
        /// Returns the context provider ID to use with the RuleActionContextRegistrator.
        /// </summary>
        /// <param name="ruleSessionId">Session ID of the rule. Should be acquired through the RuleEdit service.</param>
        /// <param name="actionId">ID of the IRuleAction to generate the provider from.</param>
        /// <returns>Context provider ID</returns>
        public static string GetRuleActionContextId(string ruleSessionId, string actionId)
        {
            // Both arguments are checked before the session lookup so an empty value fails with a
            // clear argument error rather than inside the lookup.
            if (string.IsNullOrEmpty(ruleSessionId))
                throw new ArgumentNullException("ruleSessionId");
            if (string.IsNullOrEmpty(actionId))
                throw new ArgumentNullException("actionId");

            Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);
            
            // Only rules that allow actions can hold one, so the action lookup is skipped for any
            // other rule type.
            if (!rule.AllowActions)
                throw new ArgumentException("You cannot add an action to a flow that doesn't have the ActionRule type.", "ruleSessionId");
            IRuleAction action = rule.FindAction(actionId);

            if (action == null)
                throw new ArgumentException("Specified rule action not found.", "actionId");

            // Only actions that supply their own context provider can be edited here; the provider
            // built from this key casts to that interface.
            if (action is IContextEditorRuleAction)
            {
                // Example: session "s1", rule "r7" and action "a3" give "RULE_ACTION|s1|r7|a3". A
                // '|' inside any part would break the four-field split on the way back.
                string contextId = RuleActionPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + action.Id;
                // A stale provider under the same key is dropped so the next lookup builds a fresh
                // one from the current rule state.
                if (ContextProviderRegistration.IsRegistered(contextId))
                    ContextProviderRegistration.UnregisterProvider(contextId);
                return contextId;
            }
            else
                throw new LoggedException("Action has to be IContextEditorRuleAction");
        }

        /// <summary>
        /// True if the requested context ID can be handled by this registrator.
        /// </summary>
        /// <param name="id">Context provider ID.</param>
        public bool ContainsKey(string id)
        {
            return id.StartsWith(RuleActionPrefix + "|");
        }

        /// <summary>
        /// Creates and registers a context provider to match the requested context ID.
        /// </summary>
        /// <param name="id">Context provider ID.</param>
        /// <returns>The context provider.</returns>
        public IContextProvider RegisterContextProvider(string id)
        {
            string[] split = id.Split('|');
            // Exactly four fields are expected: prefix, session, rule and action.
            if (split.Length != 4)
                throw new LoggedException("Wrong ID format");

            string sessionId = split[1];
            string ruleId = split[2];
            string actionId = split[3];

            // The rule is taken from the session, not from the rule ID field; that field is parsed
            // but not used.
            RuleActionContextProvider provider = new RuleActionContextProvider(RuleEditService.GetFlowFromSession(sessionId), actionId);

            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);

            return provider;
        }
    }
    /// <summary>
    /// Context provider tailored specifically for building contexts for each rule action.
    /// </summary>
    public class RuleActionContextProvider : RuleContextProvider
    {
        private readonly string actionId;
        private readonly Rule rule;
        /// <summary>
        /// Constructor for the RuleActionContextProvider
        /// </summary>
        /// <param name="rule">Rule that holds the rule action</param>
        /// <param name="actionId">ID of the rule action to draw the context from</param>
        public RuleActionContextProvider(Rule rule, string actionId)
            : base(rule, null)
        {
            this.rule = rule;
            this.actionId = actionId;
            Build();
        }

        /// <summary>
        /// Generates the context providers for the rule action
        /// </summary>
        private void Build()
        {
            // Child providers left from an earlier build are removed and unregistered first, so a
            // rebuild never shows two copies of the action panel.
            foreach (IContextProvider contextProvider in GetProviders())
            {
                RemoveProvider(contextProvider);
                ContextProviderRegistration.UnregisterProvider(contextProvider.ContextID);
            }

            IRuleAction action = rule.FindAction(actionId);

            // The action is assumed to still exist and to implement IContextEditorRuleAction, as
            // checked when the key was made; otherwise this line throws.
            IContextProvider provider = (action as IContextEditorRuleAction).GetContextProvider(rule);
            AddProvider(provider);
            // After an edit, the root step is told that DisplayData changed so the designer
            // redraws the action's summary.
            this.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
            {
                if(sender == null)
                    return;

                rule.InvokeRootStepPropertyChanged("DisplayData");
            };
        }
    }
}
