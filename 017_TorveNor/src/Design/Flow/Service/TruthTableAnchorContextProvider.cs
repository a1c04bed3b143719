/*
 * Registers and builds property-editing context providers for a truth table step's anchor
 * converter. GetAnchorConverterContextId checks that the step exists in the session's rule and
 * returns an id of four pipe-separated parts: prefix, session id, rule id and step id, first
 * unregistering any provider under that id. The registrator claims ids with that prefix and, from
 * an id, reloads the rule and step to create a TruthTableAnchorContextProvider. That provider
 * exposes the step through an anchor wrapper and, when an edit is saved with a valid converter
 * flow, updates the step's column mapping from the converter's output.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using System;

namespace TorveNor.Design.Flow.Service
{
	public class TruthTableAnchorContextProviderRegistrator : IRuleContextProviderRegistrator
	{
		private static string TruthTableAnchorConverterPrefix
		{
			get
			{
				return "TRUTHTABLE_ANCHOR_CONVERTER_FLOW";
			}
		}

		/// <summary>
		/// E.g. session S1, rule R7 and step P3 give prefix|S1|R7|P3; an existing provider with
		/// that id is removed so the id can be registered afresh.
		/// </summary>
		public static string GetAnchorConverterContextId(string ruleSessionId, string ruleStepId)
		{
			Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);
			if (rule.GetStepById(ruleStepId) == null)
			{
				throw new ArgumentException("Rule step not found.", "ruleStepId");
			}

			string identifier = TruthTableAnchorConverterPrefix + "|" + ruleSessionId + "|" + rule.Id + "|" + ruleStepId;
			if (ContextProviderRegistration.IsRegistered(identifier))
			{
				ContextProviderRegistration.UnregisterProvider(identifier);
			}
			return identifier;
		}

		public bool ContainsKey(string id)
		{
			// The trailing pipe keeps ids that merely begin with the prefix text from matching.
			return id.StartsWith(TruthTableAnchorConverterPrefix + "|");
		}

		public IContextProvider RegisterContextProvider(string id)
		{
			string[] idParts = id.Split('|');
			// Splitting assumes no part contains a pipe; any count other than four is rejected.
			if (idParts.Length != 4)
			{
				throw new LoggedException("Wrong ID format");
			}

			// Only the session and step parts are read; the rule comes from the session, not from
			// the rule id part.
			string ruleSessionId = idParts[1];
			string ruleStepId = idParts[3];

			Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);
			RuleStep step = rule.GetStepById(ruleStepId);
			TruthTableAnchorContextProvider provider = new TruthTableAnchorContextProvider(rule, step);
			RuleContextProviderCreator.SetupProvider(id, provider, ruleSessionId);
			return provider;
		}
	}

	public class TruthTableAnchorContextProvider : RuleContextProvider
	{
		private readonly Rule rule;
		private readonly RuleStep step;
		private RuleStepAnchorWrapper anchorWrapper;

		/// <summary>
		/// The base gets the rule and a null second argument; Build runs after both fields are set
		/// because it reads step.
		/// </summary>
		public TruthTableAnchorContextProvider(Rule rule, RuleStep step) : base(rule, null)
		{
			this.step = step;
			this.rule = rule;
			Build();
		}

		private void Build()
		{
			anchorWrapper = new RuleStepAnchorWrapper(step);

			AddProvider(new ReflectionContextProvider(anchorWrapper));
			AddProvider(new MappingConsumerContextProvider(anchorWrapper, useCategories: true, anchorData: null, producerContext: null));

			// The handler is attached once, when the provider is constructed.
			this.AfterEditComplete += new ContextProviderEditCompleteEventHandler(this.OnEditContextForStepCompleted);
		}

		private void OnEditContextForStepCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			// Only a saved edit updates the column mapping; any other result changes nothing.
			if (args.Result != EditCompleteType.Saved)
				return;

			string converterId = anchorWrapper.ConverterMapping.ConverterFlowId;
			// An invalid converter flow id leaves the column mapping unchanged.
			if (!RuleUtilities.IsValidConverterAnchorFlow(converterId))
				return;

			DataDescription outputData = RuleUtilities.GetConverterAnchorOutput(converterId);

			TorveNor.Design.Flow.Mapping.InputImpl.RunConverterInputMapping converterInputMapping = anchorWrapper.ConverterMapping;
			TruthTableHelper.UpdateColumnMapping(this.rule, this.step.Id, outputData, converterInputMapping);
		}
	}
}
