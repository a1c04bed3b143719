/*
 * Declares a WCF contract for rule sets addressed by folder id. It covers reading the rule set and
 * its folder view data, running with sampling data for an instance, getting and unregistering an
 * edit context, starting a sample set, and testing whether a folder holds a rule set. It does not
 * extend IAuthenticatedService.
 */
using System;
using System.ServiceModel;
using Decisions.FlowSets;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Flow.Service.Edit
{
    [ServiceContract]
    public interface IRuleSetEditService
    {
        /// <summary>
        /// The C# compiler substitutes the default of true at each call site that compiles against
        /// this interface. WSDL does not carry C# default values, so generated client proxies have
        /// to pass the flag explicitly.
        /// </summary>
        [OperationContract]
        RuleSetDto GetRuleSet(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String rulesetFolderId, bool throwErrorWhenRuleSetNotFound = true);

        [OperationContract]
        FolderViewData GetRuleSetInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String rulesetFolderId);

        [OperationContract]
        DebugDataInfo RunWithSamplingData(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String rulesetFolderId, String instanceId, DebugParameters parameters);

        [OperationContract]
        String GetEditContextForFolderData(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String rulesetFolderId);

        [OperationContract]
        void UnregisterEditContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String rulesetFolderId);

        [OperationContract]
        RuleSetSampleSetEvaluation StartSamplingSet(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String rulesetFolderId, String sampleSetId, String instanceId);

        [OperationContract]
        Boolean IsRuleSet(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String folderId);
    }
}
