using System;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Decisions.DesignerRepository.UnitTests
{
    /// <summary>
    /// A module with a trunk and its first check-in, for the tests that check in, delete and
    /// revert element files through the repository service; the elements are a report and a flow.
    /// </summary>
    class RepositoryResourcesProviderStubForTestActivity : RepositoryTestDataProviderBase
    {
        public readonly string REPORT_TEST_ID = "RepositoryActivityTestReport";
        public readonly string FLOW_TEST_ID = "RepositoryActivityTestFlow";

        public RepositoryResourcesProviderStubForTestActivity()
        {
            CreateRootFolder();
        }

        /// <summary>
        /// Creates a module of a new name with its trunk and first check-in; returns the name.
        /// </summary>
        public string CreateModule()
        {
            string moduleName = "Test Module " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string moduleId = CreateModule(moduleName, "R-1");
            string trunkId = CreateBranch("Trunk", moduleId, "R-1");
            checkins.Add(repositoryObjectsCreator.CreateCheckin(GetTestSessionInfo(), "checkin R-1", "", trunkId, "R-1", false, "Completed", RepositoryState.Unknown));
            return moduleName;
        }

        public string GetElementRegistrationTypeName()
        {
            return typeof(ElementRegistration).FullName;
        }

        public string GetReportName()
        {
            return "Activity Test Report";
        }

        public string GetFlowName()
        {
            return "Activity Test Flow";
        }

        public string GetObjectPath()
        {
            return "Designer Folders/Repository Activity Test";
        }

        /// <summary>
        /// The file checked in for the element id.
        /// </summary>
        public FileData GetObjectFileData(string id)
        {
            return new FileData(id + ".decObj", Encoding.UTF8.GetBytes("<element id=\"" + id + "\" />"));
        }

        /// <summary>
        /// Removes the module made by CreateModule, with its trunk and the root folder if this
        /// provider made it.
        /// </summary>
        public void RemoveModule(string moduleName)
        {
            Dispose();
        }
    }
}
