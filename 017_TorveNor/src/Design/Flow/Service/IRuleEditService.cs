/*
 * Declares the WCF service contract the rule designer calls to open rules, change their steps,
 * truth table columns, cells and output data, read validation issues and display data, run
 * sampling and save or cancel. Every operation takes the caller's AbstractUserContext first. Apart
 * from the two opening calls, which take a rule id, the operations address an edit session by a
 * string id rather than the rule itself. SaveRule and CancelRuleEdit both take only that session
 * id. The GetEditContext family returns a plain string rather than the edited data.
 */
using System;
using System.ServiceModel;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Designer operations on rules and truth tables held in edit sessions.
    /// </summary>
    [ServiceContract]
    public interface IRuleEditService : IAuthenticatedService
    {
        [OperationContract]
        void AddTrueAction(AbstractUserContext userContext, String ruleSessionId, String parentGroupId);

        [OperationContract]
        void RemoveAction(AbstractUserContext userContext, String ruleSessionId, String actionId);

        /// <summary>
        /// Takes a rule id and returns a RuleEditSession, while the operations below mostly take a
        /// session id; OpenAndGetAllRuleEntities also starts from a rule id but returns DataPair
        /// values.
        /// </summary>
        [OperationContract]
        RuleEditSession OpenRuleForEditing(AbstractUserContext userContext, String ruleId);

        [OperationContract]
        DataPair[] OpenAndGetAllRuleEntities(AbstractUserContext userContext, String ruleId);

        [OperationContract]
        void SaveRule(AbstractUserContext userContext, String ruleSessionId);

        [OperationContract]
        void CancelRuleEdit(AbstractUserContext userContext, String ruleSessionId);

        /// <summary>
        /// This and the other GetEditContext operations, GetContextToAddOutputData and
        /// EditDefaultValueItemTruthTable all return a string; the truth table variants narrow it
        /// to one step, and the specified-result variant narrows it further to one named result.
        /// </summary>
        [OperationContract]
        String GetEditContextForRule(AbstractUserContext userContext, String ruleSessionId);

        [OperationContract]
        String GetEditContextForRuleInputData(AbstractUserContext userContext, String ruleSessionId);

        [OperationContract]
        String GetEditContextForStep(AbstractUserContext userContext, String ruleSessionId, String ruleStepId);

        [OperationContract]
        String GetEditContextForTruthTableRowResult(AbstractUserContext userContext, String ruleSessionId, String ruleStepId);

        [OperationContract]
        string GetEditContextForTruthTableSpecifiedResult(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string resultName);

        [OperationContract]
        ValidationIssue[] GetValidationIssues(AbstractUserContext userContext, String ruleSessionId);

        /// <summary>
        /// The default of false applies only to callers compiled against this interface; an
        /// implementing method declares its own default, and a WCF message carries whatever value
        /// the client sends.
        /// </summary>
        [OperationContract]
        RuleStepDisplayData[] GetStepDisplayData(AbstractUserContext userContext, String ruleSessionId, bool applyFilter = false);

        [OperationContract]
        void SetRuleDisplayFilter(AbstractUserContext userContext, String ruleSessionId, DisplayFilter displayFilter);

        [OperationContract]
        void AddAnyGroupStep(AbstractUserContext userContext, String ruleSessionId, String parentGroupId);

        [OperationContract]
        void AddStep(AbstractUserContext userContext, String ruleSessionId, String parentGroupId);

        [OperationContract]
        void AddTruthTableRow(AbstractUserContext userContext, String ruleSessionId, String rootGroupId);

        /// <summary>
        /// These column operations take the column as an array of step ids, as does
        /// RemoveTruthTableColumn, while the per-cell operations take a single ruleStepId.
        /// </summary>
        [OperationContract]
        void SetTruthTableAnchorData(AbstractUserContext userContext, String ruleSessionId, String[] columnSteps, String dataPath);

        [OperationContract]
        void SetTruthTableStep(AbstractUserContext userContext, String ruleSessionId, String[] columnSteps, String[] toolboxNodes, String toolboxStepId);

        [OperationContract]
        void SetTruthTableEditableValue(AbstractUserContext userContext, String ruleSessionId, String ruleStepId, String cellValue);

        [OperationContract]
        void RemoveStep(AbstractUserContext userContext, String ruleSessionId, String ruleStepId);

        [OperationContract]
        void RemoveTruthTableColumn(AbstractUserContext userContext, String ruleSessionId, String[] ruleStepIds);

        [OperationContract]
        SimilarRule[] FindDuplicatesRules(AbstractUserContext userContext, String ruleSessionId, String ruleId);

        [OperationContract]
        void MoveStepUp(AbstractUserContext userContext, string ruleSessionId, string stepId);

        [OperationContract]
        void MoveStepDown(AbstractUserContext userContext, string ruleSessionId, string stepId);

        [OperationContract]
        void SetTruthTableStepDisabled(AbstractUserContext userContext, String ruleSessionId, string ruleStepId, bool isDisabled);

        /// <summary>
        /// Names its session parameter sessionId rather than ruleSessionId and also takes a
        /// samplingId.
        /// </summary>
        [OperationContract]
        RuleProgressDataHolder StartSampling(AbstractUserContext userContext, String sessionId, string samplingId);

        /// <summary>
        /// Opens a nested session for one step; CompleteSequenceEditingSession then takes only that
        /// nested session's id, not the rule session id.
        /// </summary>
        [OperationContract]
        SequentialEditSession StartSequenceEditingSession(AbstractUserContext userContext, string ruleSessionId, string stepId);

        [OperationContract]
        void CompleteSequenceEditingSession(AbstractUserContext userContext, string sequenceSessionId);

        [OperationContract]
        string GetContextToAddOutputData(AbstractUserContext userContext, string ruleSessionId, RuleOutputPath outputPath);

        [OperationContract]
        void DeleteOutputDataItem(AbstractUserContext userContext, string ruleSessionId, string itemName);

        /// <summary>
        /// The entry is picked by an int index, not by a step id as in the other truth table
        /// operations.
        /// </summary>
        [OperationContract]
        String EditDefaultValueItemTruthTable(AbstractUserContext userContext, string ruleSessionId, int index);
    }
}
