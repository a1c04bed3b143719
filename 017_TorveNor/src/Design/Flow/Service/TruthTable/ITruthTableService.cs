/*
 * Declares the WCF operations for truth-table rules: listing them, creating and deleting tables,
 * editing them and running them. Editing goes through an edit session: StartEditSession returns a
 * session id, and the column, return, row and result-setting operations take that id, as do
 * SaveRule and CancelEdit. A few calls take a rule id instead, such as GetRuleParameters, RunRule
 * and RunSampleSet. Every operation receives an AbstractUserContext as its first argument.
 */
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using AbstractUserContext = TorveNor.ServiceLayer.Utilities.AbstractUserContext;

namespace TorveNor.Design.Flow.Service.TruthTable
{
    /// <summary>
    /// ServiceContract, together with OperationContract on each member, is what exposes these
    /// methods to WCF clients; a member without OperationContract would not be callable remotely.
    /// </summary>
    [ServiceContract]
    public interface ITruthTableService
    {
        [OperationContract]
        RuleExtension[] GetRules(AbstractUserContext context);
        [OperationContract]
        string CreateTruthTable(AbstractUserContext context, string folderId, string name);
        [OperationContract]
        string StartEditSession(AbstractUserContext context, string ruleId);
        [OperationContract]
        void SaveRule(AbstractUserContext context, string editSessionId);
        [OperationContract]
        void CancelEdit(AbstractUserContext context, string editSessionId);        
        [OperationContract]
        void DeleteTruthTable(AbstractUserContext context, string ruleId);
        [OperationContract]
        void AddRule(AbstractUserContext context, string name, string editSessionId, string ruleId, bool evaluateAsNot);
        [OperationContract]
        void RemoveRuleByInput(AbstractUserContext context, string editSessionId, string name, bool removeInput);
        /// <summary>
        /// Removes a column by its index rather than by name, unlike RemoveRuleByInput.
        /// </summary>
        [OperationContract]
        void RemoveRuleByPosition(AbstractUserContext context, string editSessionId, int column);
        [OperationContract]
        void AddRuleReturn(AbstractUserContext context, string editSessionId, string name, string dataTypeName, bool isList);
        [OperationContract]
        void RemoveRuleReturn(AbstractUserContext context, string editSessionId, string name);
        [OperationContract]
        RuleParameter[] GetRuleReturns(AbstractUserContext context, string editSessionId);
        /// <summary>
        /// Returns a string id; UpdateRuleRow, UpdateRuleRowField, GetRuleRow and DeleteRuleRow
        /// each take a ruleDataId string to address a single row.
        /// </summary>
        [OperationContract]
        string CreateRuleRow(AbstractUserContext context, string editSessionId, RuleEditStructure[] data);
        [OperationContract]
        void UpdateRuleRow(AbstractUserContext context, string editSessionId, string ruleDataId, RuleEditStructure[] data);
        [OperationContract]
        void UpdateRuleRowField(AbstractUserContext context, string editSessionId, string ruleDataId, RuleEditStructure data);
        [OperationContract]
        RuleStructure[] GetRuleRow(AbstractUserContext context, string editSessionId, string ruleDataId);
        [OperationContract]
        RuleRowStructure[] GetRuleRows(AbstractUserContext context, string editSessionId);
        [OperationContract]
        RuleParameter[] GetRuleParameters(AbstractUserContext context, string ruleId);
        /// <summary>
        /// Returns the same type as GetRuleParameters, but looks it up through a session id instead
        /// of a rule id.
        /// </summary>
        [OperationContract]
        RuleParameter[] GetRuleParametersFromSession(AbstractUserContext context, string ruleSessionId);
        [OperationContract]
        TruthTableStructure GetTruthTableStructure(AbstractUserContext user, string editSessionId);
        [OperationContract]
        void DeleteRuleRow(AbstractUserContext context, string editSessionId, string ruleDataId);
        [OperationContract]
        RuleReturnStructure[] RunRule(AbstractUserContext context, string ruleId, DataPair[] data, DataRuleExecutionType executionType);
        [OperationContract]
        void DeleteAllRows(AbstractUserContext context, string editSessionId);
        /// <summary>
        /// Optional-parameter defaults are filled in by the calling code at compile time, not by
        /// the service, so the caller's own declaration of this method decides what value is sent
        /// when the flag is omitted.
        /// </summary>
        [OperationContract]
        void CreateRuleRows(AbstractUserContext context, string editSessionId, RuleEditStructureList[] data, bool deleteAllExistingRowsBeforeAdding = false);
        [OperationContract]
        RuleType GetTruthTableType(AbstractUserContext context, string editSessionId);
        [OperationContract]
        void SetTruthTableSpecifiedResultValue(AbstractUserContext userContext, string ruleSessionId, TruthTableSpecifiedResult specResult);
        [OperationContract]
        void SetDefaultResultValue(AbstractUserContext userContext, string ruleSessionId, TruthTableSpecifiedResult specResult);
        [OperationContract]
        void SetHasNoMatchOutcome(AbstractUserContext userContext, string ruleSessionId, bool value);
        [OperationContract]
        SampleSetDataCoverage RunSampleSet(AbstractUserContext userContext, string ruleId, string sampleSetId);
        [OperationContract]
        void SetRunTruthTableOptionsOnProvider(AbstractUserContext user, string ruleSessionId, string providerId, RunTruthTableOptions options);
        [OperationContract]
        string ConvertToRegularTruthTable(AbstractUserContext user, string externatTruthTableId, string newTruthTableName);
    }

    /// <summary>
    /// The values are implicit: AllMatches is 0 and FirstMatchOnly is 1, so reordering them changes
    /// their numeric values.
    /// </summary>
    public enum RunTruthTableOptions
    {
        AllMatches,
        FirstMatchOnly
    }
}
