/*
 * WCF service contract for bringing external designs into the platform and reporting on them.
 * Every operation takes the calling user context first. Converted projects and BPMN XML upload
 * into a ConversionResult, and rules and rule tables are created from converted definitions, each
 * returning a string. DMN XML imports into a string array, while reports and exports return either
 * a string or a FileData.
 */
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor
{
    [ServiceContract]
    public interface IProjectConversionService
    {
        [OperationContract]
        ConversionResult UploadConvertedProject(AbstractUserContext user, ConvertedProject project);

        [OperationContract]
        ConversionResult UploadBpmnProject(AbstractUserContext user, string folderId, string bpmnDiagramXml,
            bool includeDataSteps);

        [OperationContract]
        string GenerateReportForFlow(AbstractUserContext user, string flowId);

        [OperationContract]
        string GenerateReportForRule(AbstractUserContext user, string ruleId);

        [OperationContract]
        FileData GenerateReportForProject(AbstractUserContext user, string folderId);

        [OperationContract]
        FileData GenerateReportForModule(AbstractUserContext user, string moduleName);

        [OperationContract]
        string CreateRuleFromDefinition(AbstractUserContext userContext, ConvertedRule ruleData);

        [OperationContract]
        string CreateRuleTableFromDefinition(AbstractUserContext userContext, ConvertedRuleTable ruleData);

        [OperationContract]
        string[] ImportRuleTablesFromDmn(AbstractUserContext userContext, string folderId, string dmnDiagramXml);

        /// <summary>
        /// For the same ruleTableId input, ExportDmnRule returns a string and ExportAsDmn returns a
        /// FileData.
        /// </summary>
        [OperationContract]
        string ExportDmnRule(AbstractUserContext userContext, string ruleTableId);

        [OperationContract]
        FileData ExportAsDmn(AbstractUserContext context, string ruleTableId);
    }
}
