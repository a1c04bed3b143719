/*
 * Service that stores approval rule input definitions in configuration storage. Each rule lives as
 * a serialized Rule object inside a storage entry. Each method loads the entry, deserializes the
 * existing Rule or starts a new one, changes it and writes the re-serialized object back. The
 * service is reached through the lazily created Instance, and Initialize does nothing.
 */
using System;
using System.ServiceModel;

using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [RegisterUser]
    [AutoRegisterService("ApprovalService", typeof(IApprovalsService))]
    [Replay.RecordReplay]
    [ClientEvents.HoldEvents]
    [ServiceKnownType(typeof(HowManyApprovers))]

    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    public sealed class ApprovalsService : AuthenticatedService, IApprovalsService, IInitializableService
    {
        #region IApprovalService Members

        public static IApprovalsService Instance
        {
            // ServicesHolder supplies the registered IApprovalsService and uses the factory only
            // when none exists yet.
            get { return ServicesHolder.GetService<IApprovalsService>(() => { return new ApprovalsService(); }); }
        }

#pragma warning disable 612
        #endregion IApprovalService Members
        #region IInitializableService Members

        public void Initialize() { }

        #endregion IInitializableService Members
        #region IApprovalsService Members

        /// <summary>
        /// Creates rule reference in form of configStorage key path using specified context, folderId, ruleName and ruleTemplateId
        /// </summary>
        public string CreateApprovalDataRule(AbstractUserContext context, string folderId, string ruleName, string ruleTemplateId, FlowInputDataDescription[] inputData)
        {
            // The new entry is hidden, and its rule gets DefaultRuleWithFixedInputDataBehavior
            // plus the given inputs, with a null input stored as an empty array. The returned id
            // is the storage key created from the template.
            string ruleId = ConfigurationStorageService.Instance.CreateRuleFromTemplate(context, folderId, ruleName, ruleTemplateId);
            var reg = ConfigurationStorageService.GetInternal(context, ruleId, true);
            reg.Hidden = true;
            Rule r = reg.HasConfiguratonData ? reg.CreateObject<Rule>() : new Rule();
            r.SetRuleBehaviorType(typeof(DefaultRuleWithFixedInputDataBehavior));
            r.Input = inputData ?? new FlowInputDataDescription[]{};
            reg.SetData(Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(r));
            return ruleId;
        }

        public void SetApprovalChainRuleInputData(AbstractUserContext context, string[] ruleIds, FlowInputDataDescription[] inputData)
        {
            // A null context falls back to a system user context, and a null id list leaves
            // nothing to update.
            if (context == null)
            {
	            context = new SystemUserContext();
			}

            foreach (string ruleId in ruleIds ?? Array.Empty<string>())
            {
                // Failures are logged as warnings for each rule, so one bad id does not stop the
                // rest and callers get no error. Unlike rule creation, this path changes neither
                // the behavior type nor the hidden flag.
                try
                {
                    var reg = ConfigurationStorageService.GetInternal(context, ruleId, true);
                    Rule r = reg.HasConfiguratonData ? reg.CreateObject<Rule>() : new Rule();
                    r.Input = inputData ?? new FlowInputDataDescription[] { };
                    reg.SetData(Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(r));
                }
                catch (Exception e)
                {
		            log.Warn(e, "Error setting approval chain input data");
                }
            }
        }
#pragma warning restore 612

        #endregion IApprovalsService Members

        private static Log log = new Log("Service Layer");
    }
}
