/*
 * Declares a WCF service contract for editing data definitions. Every operation takes a user
 * context and a DataDefinitionContext, and returns one of the following: definitions ready for
 * editing, context strings, a sequential edit session, sample categories or validation issues. The
 * interface also extends IAuthenticatedService, so an implementer has to satisfy that contract
 * too. The signatures share no state between calls. Any link between operations travels as plain
 * strings supplied by the caller, for example the string that CreateReduceDataContext returns and
 * the reduceDataContextId parameter of SubmitReduceDataContext.
 */
using System;
using System.ServiceModel;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// ServiceContract sets no Name or Namespace here, so WCF takes the interface name and its
    /// default namespace for the wire contract. Renaming the interface therefore changes what
    /// existing clients bind to.
    /// </summary>
    [ServiceContract]
    public interface IDataDefinitionsEditService : TorveNor.ServiceLayer.IAuthenticatedService
    {
        [OperationContract]
        EditDataDefinitionContext GetEditDataDefinitionContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, TorveNor.Design.Flow.Service.Edit.DataDefinitions.DataDefinitionContext context);

        [OperationContract]
        DataDefinitionForEdit AddDataDefinition(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, TorveNor.Design.Flow.Service.Edit.DataDefinitions.DataDefinitionContext context);

        [OperationContract]
        DataDefinitionForEdit[] GetAllDataDefinitions(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, TorveNor.Design.Flow.Service.Edit.DataDefinitions.DataDefinitionContext context);

        [OperationContract]
        DataDefinitionForEdit GetDataDefinition(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, TorveNor.Design.Flow.Service.Edit.DataDefinitions.DataDefinitionContext context);

        /// <summary>
        /// The name, type and isList arguments travel as separate message parts named after these
        /// parameters. Renaming any of them changes the message shape that clients send.
        /// </summary>
        [OperationContract]
        DataDefinitionForEdit SetDataDefinition(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, TorveNor.Design.Flow.Service.Edit.DataDefinitions.DataDefinitionContext context, String name, TorveNor.Design.Flow.Mapping.DecisionsType type, bool isList);

        /// <summary>
        /// Submit returns void but is not marked IsOneWay, so WCF still treats it as request-reply.
        /// The caller waits for it to finish and receives any fault it raises.
        /// </summary>
        [OperationContract]
        void Submit(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, DataDefinitions.DataDefinitionContext context);

        [OperationContract]
        string GetInputValueContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, DataDefinitions.DataDefinitionContext context);

        [OperationContract]
        Mapping.SequentialEditSession StartEditingInputValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, DataDefinitions.DataDefinitionContext context);

        /// <summary>
        /// From here on the first parameter is sometimes named user instead of userContext. WCF
        /// uses parameter names as message part names, so the two spellings are not interchangeable
        /// on the wire.
        /// </summary>
        [OperationContract]
        void SetConstantMappingValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, DataDefinitions.DataDefinitionContext context, String value);

        [OperationContract]
        void SetValueMapping(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, DataDefinitions.DataDefinitionContext context, String mappingType);

        [OperationContract]
        string CreateReduceDataContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, DataDefinitions.DataDefinitionContext context, String folderId);

        [OperationContract]
        void SubmitReduceDataContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, DataDefinitions.DataDefinitionContext context, String reduceDataContextId);

        [OperationContract]
        TorveNor.Design.Flow.Service.Debugging.Samples.SampleCategory UploadSampleSet(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, DataDefinitions.DataDefinitionContext context, String fileId);

        [OperationContract]
        TorveNor.Design.Flow.Service.Debugging.Samples.SampleCategory PickSampleSet(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, DataDefinitions.DataDefinitionContext context, String reportId);

        [OperationContract]
        ValidationIssue[] GetAllValidationIssues(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, DataDefinitions.DataDefinitionContext context);
    }
}
