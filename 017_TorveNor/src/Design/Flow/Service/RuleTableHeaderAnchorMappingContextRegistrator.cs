/*
 * Lets the designer edit which data a rule table column reads, through a context provider keyed by
 * a string id. The id is built and parsed the same way as the converter anchor id but carries its
 * own prefix. The provider edits the header through a RuleTableHeaderMappingWrapper. On a saved
 * edit, the handler does not assign the mapping itself; it only spreads the header's mapping to
 * the column's steps and sends a header notification.
 */
using System.Linq;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Builds and resolves keys of the form RULE_TABLE_HEADER_ANCHOR_MAPPING|session|rule|header for
    /// editing the data a rule table column reads.
    /// </summary>
    public class RuleTableHeaderAnchorMappingContextRegistrator : IRuleContextProviderRegistrator
    {
        private static string HeaderAnchorMappingPrefix
        {
            get { return "RULE_TABLE_HEADER_ANCHOR_MAPPING"; }
        }

        /// <summary>
        /// Property grid path of the column's path editor: category / input / input__path.
        /// </summary>
        public static string[] Path
        {
            // Built from the wrapper's expected input name on every read; for a name X it gives
            // Default Inputs, X, X__path.
            get
            {
                string name = RuleTableHeaderMappingWrapper.ExpectedInputData.Name;
                return new[] { "Default Inputs", name, name + "__path" };
            }
        }

        public static string GetAnchorMappingContextId(string ruleSessionId, string headerId)
        {
            Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);
            if (rule.RuleTableHeaders.FirstOrDefault(h => h.Id == headerId) == null)
                throw new System.ArgumentException("Rule table header not found.", "headerId");

            string contextId = HeaderAnchorMappingPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + headerId;

            // As with the converter id, any provider left registered under the same id is dropped
            // first.
            if (ContextProviderRegistration.IsRegistered(contextId))
                ContextProviderRegistration.UnregisterProvider(contextId);
            return contextId;
        }

        public bool ContainsKey(string id)
        {
            return id.StartsWith(HeaderAnchorMappingPrefix + "|");
        }

        public IContextProvider RegisterContextProvider(string id)
        {
            // Same four-part layout as the converter id: the rule id in part two is ignored, and
            // First throws if the header is gone.
            string[] split = id.Split('|');
            if (split.Length != 4)
                throw new LoggedException("Wrong ID format");

            string sessionId = split[1];
            string headerId = split[3];
            Rule rule = RuleEditService.GetFlowFromSession(sessionId);
            RuleTableHeader header = rule.RuleTableHeaders.First(h => h.Id == headerId);

            RuleTableHeaderAnchorMappingContextProvider provider = new RuleTableHeaderAnchorMappingContextProvider(rule, header);

            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);

            return provider;
        }
    }

    /// <summary>
    /// Context provider that handles the anchor mapping of a rule table column. A saved mapping is
    /// handed on to every cell of the column.
    /// </summary>
    public class RuleTableHeaderAnchorMappingContextProvider : RuleContextProvider
    {
        public RuleTableHeaderAnchorMappingContextProvider(Rule rule, RuleTableHeader header)
            : base(rule, null)
        {
            MappingConsumerContextProvider provider = new MappingConsumerContextProvider(new RuleTableHeaderMappingWrapper(header), true, null);
            // The handler is attached to the inner mapping provider, not to this provider, so it
            // runs when that provider reports completion; any result other than Saved leaves the
            // column's steps untouched.
            provider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args) {
                if (args.Result != EditCompleteType.Saved)
                    return;
                RuleTableHelper.UpdateStepMappings(rule, header);
                RuleTableHeaderNotification.Send(header);
            };

            AddProvider(provider);
        }
    }
}
