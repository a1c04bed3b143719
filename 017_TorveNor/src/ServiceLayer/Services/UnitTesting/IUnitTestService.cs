/*
 * Declares an authenticated WCF contract for unit tests. It covers listing tests by folder or
 * mapping context, running them for a flow, a rule or a designer folder, and adding, editing,
 * copying, evaluating and deleting them. RegisterContextToAddUnitTest,
 * RegisterContextForEditUnitTest and RegisterContextForCopyUnitTest each return a string. That
 * string has the same type as the contextId parameter taken by AddUnitTestFromContextId and
 * SaveUnitTestFromContextId.
 */
using System.ServiceModel;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.UnitTesting
{
    [ServiceContract]
    public interface IUnitTestService : IAuthenticatedService
    {
        [OperationContract]
        UnitTest[] GetTestsInFolder(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// The false default is a C# compile-time value. It applies only to callers compiled
        /// against this interface, and remote clients pass the flag themselves.
        /// </summary>
        [OperationContract]
        UnitTestResult[] ExecuteUnitTestsForFlow(AbstractUserContext userContext, string flowId, bool throwExceptionOnNoUnitTests = false);

        [OperationContract]
        UnitTestResult[] ExecuteUnitTestsForRule(AbstractUserContext userContext, string ruleId, bool throwExceptionOnNoUnitTests = false);

        [OperationContract]
        UnitTestResult[] ExecuteUnitTestsForDesignerFolder(AbstractUserContext userContext, string folderId);

        [OperationContract]
        string RegisterContextToAddUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string inputsContextId);

        [OperationContract]
        UnitTest[] GetUnitTests(AbstractUserContext userContext, MappingContext mappingContext);

        [OperationContract]
        UnitTest GetUnitTest(AbstractUserContext userContext, string unitTestId);

        [OperationContract]
        string RegisterContextForEditUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId);

        [OperationContract]
        string RegisterContextForCopyUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId);

        [OperationContract]
        UnitTest AddUnitTestFromContextId(AbstractUserContext userContext, MappingContext mappingContext, string contextId);

        [OperationContract]
        void SaveUnitTestFromContextId(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId, string contextId);

        /// <summary>
        /// Returns the Debugging namespace's UnitTestResult, which is written here with its full
        /// name.
        /// </summary>
        [OperationContract]
        TorveNor.Design.Flow.Service.Debugging.UnitTestResult EvaluateUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId);

        [OperationContract]
        void DeleteUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId);
    }
}
