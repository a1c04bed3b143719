/*
 * Lets the designer edit the converter flow that anchors a rule table column, through a context
 * provider keyed by a string id. GetAnchorConverterContextId checks that the header exists in the
 * session's rule and builds the id. The registrator recognises such ids by their prefix and
 * rebuilds a provider from the session and header ids inside them. A saved edit copies the
 * converter mapping onto the header, spreads it to the column's steps, marks the rule changed and
 * sends a header notification.
 */
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Builds and resolves keys of the form RULE_TABLE_HEADER_ANCHOR_CONVERTER_FLOW|session|rule|header
    /// for editing the converter anchor of a rule table column.
    /// </summary>
    public class RuleTableHeaderAnchorContextProviderRegistrator : IRuleContextProviderRegistrator
    {
        private static string HeaderAnchorConverterPrefix
        {
            get { return "RULE_TABLE_HEADER_ANCHOR_CONVERTER_FLOW"; }
        }

        public static string GetAnchorConverterContextId(string ruleSessionId, string headerId)
        {
            Rule rule = RuleEditService.GetFlowFromSession(ruleSessionId);
            if (rule.RuleTableHeaders.FirstOrDefault(h => h.Id == headerId) == null)
                throw new System.ArgumentException("Rule table header not found.", "headerId");

            string contextId = HeaderAnchorConverterPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + headerId;

            // Drops a provider still registered under the same id, so the id handed out is not
            // tied to a provider built from an earlier edit of this header.
            if (ContextProviderRegistration.IsRegistered(contextId))
                ContextProviderRegistration.UnregisterProvider(contextId);
            return contextId;
        }

        public bool ContainsKey(string id)
        {
            // The trailing separator stops an id whose first part merely begins with the prefix,
            // for example the prefix followed by X, from matching.
            return id.StartsWith(HeaderAnchorConverterPrefix + "|");
        }

        public IContextProvider RegisterContextProvider(string id)
        {
            // For PREFIX|s1|r1|h1 the split gives four parts. The rule id in the third part is not
            // used; the rule is fetched again from session s1. A session or header id containing
            // '|' yields more parts and is rejected.
            string[] split = id.Split('|');
            if (split.Length != 4)
                throw new LoggedException("Wrong ID format");

            string sessionId = split[1];
            string headerId = split[3];
            Rule rule = RuleEditService.GetFlowFromSession(sessionId);
            // First throws if the header was removed after the id was built. In the same
            // situation, GetAnchorConverterContextId throws ArgumentException instead.
            RuleTableHeader header = rule.RuleTableHeaders.First(h => h.Id == headerId);

            RuleTableHeaderAnchorContextProvider provider = new RuleTableHeaderAnchorContextProvider(rule, header);

            RuleContextProviderCreator.SetupProvider(id, provider, sessionId);

            return provider;
        }
    }

    /// <summary>
    /// Context provider that handles the converter anchor of a rule table column. A saved converter
    /// flow becomes the column's anchor and is handed on to every cell of the column.
    /// </summary>
    public class RuleTableHeaderAnchorContextProvider : RuleContextProvider
    {
        private readonly Rule rule;
        private readonly RuleTableHeader header;
        private RuleTableHeaderAnchorConverterMappingWrapper anchorWrapper;

        public RuleTableHeaderAnchorContextProvider(Rule rule, RuleTableHeader header)
            : base(rule, null)
        {
            this.rule = rule;
            this.header = header;
            anchorWrapper = new RuleTableHeaderAnchorConverterMappingWrapper(rule, header);
            AddProvider(new ReflectionContextProvider((object)anchorWrapper));
            AddProvider(new MappingConsumerContextProvider(anchorWrapper, true, null));
            AfterEditComplete += new ContextProviderEditCompleteEventHandler(OnEditContextForHeaderCompleted);
        }

        private void OnEditContextForHeaderCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // On any result other than Saved, or when the chosen flow is not a valid converter
            // anchor, the wrapper's mapping is not applied and the header keeps its old one.
            if (args.Result != EditCompleteType.Saved)
                return;

            if (!RuleUtilities.IsValidConverterAnchorFlow(anchorWrapper.ConverterMapping.ConverterFlowId))
                return;

            // The mapping is placed on the header before UpdateStepMappings runs, because that
            // call is given the header to hand on to the column's cells.
            header.AnchorDataMapping = anchorWrapper.ConverterMapping;
            RuleTableHelper.UpdateStepMappings(rule, header);
            rule.SetChanged();
            RuleTableHeaderNotification.Send(header);
        }
    }
}
