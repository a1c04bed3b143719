/*
 * Declares a WCF contract for running framework unit tests and reading their state. Run operations
 * come in four shapes: all tests, tests with a status database, back-end tests only, and UI tests
 * only. Each shape has a twin that also takes a string array of categories. All run operations
 * return void, and AreUnitTestsRunning and GetAllTestResults are the operations that report test
 * state. AddToken and GetCurrentContextId deal with context ids. The contract does not derive from
 * IAuthenticatedService.
 */
using System.ServiceModel;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    [ServiceContract]
    public interface IFrameworkUnitTestService
    {
        /// <summary>
        /// Adds a name and value under a contextId, which has the same string type that
        /// GetCurrentContextId returns.
        /// </summary>
        [OperationContract]
        void AddToken(ServiceLayer.Utilities.AbstractUserContext context, string contextId, string name, string value);

        [OperationContract]
        string GetCurrentContextId(ServiceLayer.Utilities.AbstractUserContext context);

        [OperationContract]
        string[] GetUnitTestCategories(ServiceLayer.Utilities.AbstractUserContext context);

        /// <summary>
        /// onlyRunNonDataChange appears on every run operation, whether or not it takes categories.
        /// </summary>
        [OperationContract]
        void RunAllTestsForCategories(ServiceLayer.Utilities.AbstractUserContext context, bool onlyRunNonDataChange, string[] categories);

        /// <summary>
        /// Takes both runBackEndTests and runFrontEndTests flags. The BackEnd and UI variants fix
        /// that choice by their names instead.
        /// </summary>
        [OperationContract]
        void RunTestsWithStatusDBForCategories(ServiceLayer.Utilities.AbstractUserContext context, bool onlyRunNonDataChange, string reportingDBConnection, int testRunId, bool runBackEndTests, bool runFrontEndTests, string testEnvironmentName, string[] categories);

        [OperationContract]
        void RunBackEndTestsWithStatusDBForCategories(ServiceLayer.Utilities.AbstractUserContext context, bool onlyRunNonDataChange, string reportingDBConnection, int testRunId, string testEnvironmentName,string[] categories);

        [OperationContract]
        void RunUITestsWithStatusDBForCategories(ServiceLayer.Utilities.AbstractUserContext context, bool onlyRunNonDataChange, string reportingDBConnection, int testRunId, string testEnvironmentName, string[] categories);

        [OperationContract]
        void RunAllTests(ServiceLayer.Utilities.AbstractUserContext context, bool onlyRunNonDataChange);

        [OperationContract]
        void RunTestsWithStatusDB(ServiceLayer.Utilities.AbstractUserContext context, bool onlyRunNonDataChange, string reportingDBConnection, int testRunId, bool runBackEndTests, bool runFrontEndTests, string testEnvironmentName);

        [OperationContract]
        void RunBackEndTestsWithStatusDB(ServiceLayer.Utilities.AbstractUserContext context, bool onlyRunNonDataChange, string reportingDBConnection, int testRunId, string testEnvironmentName);

        [OperationContract]
        void RunUITestsWithStatusDB(ServiceLayer.Utilities.AbstractUserContext context, bool onlyRunNonDataChange, string reportingDBConnection, int testRunId, string testEnvironmentName);

        /// <summary>
        /// Returns a RunningTestsInfo, which the void run operations above do not give back
        /// themselves.
        /// </summary>
        [OperationContract]
        RunningTestsInfo AreUnitTestsRunning(ServiceLayer.Utilities.AbstractUserContext userContext);

        [OperationContract]
        FrameworkUnitTestResult[] GetAllTestResults(ServiceLayer.Utilities.AbstractUserContext userContext);
    }
}
