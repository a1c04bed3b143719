/*
 * Tests that starting particular flow steps by id persists folder entities under one fixed parent
 * folder. Each test starts a flow with FlowEngine.Start, passing a step id and null. It then
 * fetches the parent Folder, finds the new entity by a substring of its name among
 * AllFolderEntities, and checks a document, comment, state or description on it. A finally block
 * deletes the found entity through the ORM. One test instead expects the start to fail because the
 * step's folder is missing.
 */
namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    using System;
    using System.Linq;
    using TorveNor;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;
    using JaltaTec.UnitTests.Tests.Utilities;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Service.Execution;
    using TorveNor.ServiceLayer.Services.Comment;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Document;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.Data.ORMapper;

    [FrameworkUnitTestCategory("Flow")]
    public class PersistenceFolderTests : IUnitTest
    {
        /// <summary>
        /// Session context from the login in SetupMethod; the document and comment service lookups
        /// use it, so those queries run as the logged-in user.
        /// </summary>
        private SessionUserContext currentContext;


        [UnitTestSetupMethod]
        public void SetupMethod()
        {
            // Runs as the framework's setup step; the tests below need currentContext set before
            // they query documents or comments.
            currentContext = Helpers.LoginAndGetSessionUserContext();
        }

        /// <summary>
        /// Expects FlowEngine.Start to throw because the step refers to a folder that does not
        /// exist. The catch takes any exception, so the test passes only when the message names the
        /// missing folder id.
        /// </summary>
        public void NonExistantParentFolder()
        {
            string noFolderStepId = "34ed8e3b-456b-11e9-a39c-902b34bb47a3";
            try
            {
                FlowExecutionStateInstruction fsInstruction = FlowEngine.Start(noFolderStepId, null);
                FrameworkUnitTestAssertion.AssertAlways("Folder does't exist exception should be thrown");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("b34afeb1-4af0-11e9-a39d-902b34bb47a3 folder was not found"), $"Fail: Expected Exception is contain 'b34afeb1-4af0-11e9-a39d-902b34bb47a3 folder was not found.' but recieved '{ex.Message}'");
            }
        }

        /// <summary>
        /// Starts a step that adds a document. It then finds the entity with 'Add_Document_Test' in
        /// its name under the fixed parent folder and checks that it holds a document whose file
        /// name is exactly 'ImageFile'.
        /// </summary>
        public void DocumentAdd()
        {
            string sttcStepId = "b8666748-4efc-11e9-a39d-902b34bb47a3";
            AbstractFolderEntity entity = null;
            try
            {
                FlowExecutionStateInstruction fsInstruction = FlowEngine.Start(sttcStepId, null);

                Folder parentFolder = BaseORMEntity.Fetch<Folder>("8825e4d1-603b-11e4-843d-902b34b816c8");
                AbstractFolderEntity[] persitenceFolders = parentFolder.AllFolderEntities;
                // Matching is by substring, and FirstOrDefault takes the first hit, so if several
                // entities share the name part, the first one in AllFolderEntities is the one
                // checked and deleted.
                entity = persitenceFolders?.FirstOrDefault(s => s.EntityName.Contains("Add_Document_Test"));
                Document[] document = DocumentService.Instance.GetDocumentsByFolderId(currentContext, entity.GetEntityId());
                Document doc = document?.FirstOrDefault(s => s.DocumentFileName == "ImageFile");
                FrameworkUnitTestAssertion.Assert(doc != null, $"Fail : Document is not added.");
            }
            finally
            {
                // Deletes the entity found above so the persisted folder does not pile up across
                // runs; the finally block runs whether or not the lookups or the assertion throw.
                new ORM<AbstractFolderEntity>().Delete(entity, true);
            }
        }

        /// <summary>
        /// Same pattern as DocumentAdd, but the step adds a comment: the entity with
        /// 'Add_Comment_Test' in its name must carry a comment named 'Testing'.
        /// </summary>
        public void CommentAdd()
        {
            string crtCmtStepId = "e362dc5c-5535-11e9-a39d-902b34bb47a3";
            AbstractFolderEntity entity = null;
            try
            {
                FlowExecutionStateInstruction fsInstruction = FlowEngine.Start(crtCmtStepId, null);

                Folder parentFolder = BaseORMEntity.Fetch<Folder>("8825e4d1-603b-11e4-843d-902b34b816c8");
                AbstractFolderEntity[] persitenceFolders = parentFolder.AllFolderEntities;
                entity = persitenceFolders?.FirstOrDefault(s => s.EntityName.Contains("Add_Comment_Test"));
                Comment[] comments = CommentService.Instance.GetFolderComments(currentContext, entity.GetEntityId());
                Comment comment = comments.FirstOrDefault(s => s.CommentName == "Testing");
                FrameworkUnitTestAssertion.Assert(comment != null, $"Fail : Comment is not added.");
            }
            finally
            {
                new ORM<AbstractFolderEntity>().Delete(entity, true);
            }
        }

        /// <summary>
        /// Checks that the step moves the 'ChangeStateTest' entity into the 'Submitted' state; the
        /// state is read from the entity fetched after the flow has run.
        /// </summary>
        public void StateChange()
        {
            string cngStateStepId = "f89e9436-4f00-11e9-a39d-902b34bb47a3";
            AbstractFolderEntity entity = null;
            try
            {
                FlowExecutionStateInstruction fsInstruction = FlowEngine.Start(cngStateStepId, null);

                Folder parentFolder = BaseORMEntity.Fetch<Folder>("8825e4d1-603b-11e4-843d-902b34b816c8");
                AbstractFolderEntity[] persitenceFolders = parentFolder.AllFolderEntities;
                entity = persitenceFolders?.FirstOrDefault(s => s.EntityName.Contains("ChangeStateTest"));
                FrameworkUnitTestAssertion.Assert(entity.State == "Submitted", $"Assignment state did not change, Expected state: 'Submitted' and Actual State: '{entity.State}'");
            }
            finally
            {
                new ORM<AbstractFolderEntity>().Delete(entity, true);
            }
        }

        /// <summary>
        /// Starts the same step id as CommentAdd and checks the description of the
        /// 'Add_Comment_Test' entity it creates, not its comments.
        /// </summary>
        public void AssignmentDescription()
        {
            string crtFolderId = "e362dc5c-5535-11e9-a39d-902b34bb47a3";
            string expstateTitle = "Add_Comment_Test";
            AbstractFolderEntity entity = null;
            try
            {
                FlowExecutionStateInstruction fsInstruction = FlowEngine.Start(crtFolderId, null);

                Folder parentFolder = BaseORMEntity.Fetch<Folder>("8825e4d1-603b-11e4-843d-902b34b816c8");
                AbstractFolderEntity[] persitenceFolders = parentFolder.AllFolderEntities;
                entity = persitenceFolders?.FirstOrDefault(s => s.EntityName.Contains(expstateTitle));
                FrameworkUnitTestAssertion.Assert(entity.EntityDescription == "This is a Test Description", $"Assigment description is not matched, Expected: 'This is a Test Description' and Actual: '{entity.EntityDescription}' ");
            }
            finally
            {
                new ORM<AbstractFolderEntity>().Delete(entity, true);
            }
        }
        /// <summary>
        /// Checks that the step persists an entity with 'PersistentFolderTest' in its name and
        /// attaches a comment named 'TestingState' to it.
        /// </summary>
        public void SpecificExtensionData()
        {
            string crtFolderId = "9e01e41e-4ef9-11e9-a39d-902b34bb47a3";
            AbstractFolderEntity entity = null;
            try
            {
                FlowExecutionStateInstruction fsInstruction = FlowEngine.Start(crtFolderId, null);

                Folder parentFolder = BaseORMEntity.Fetch<Folder>("8825e4d1-603b-11e4-843d-902b34b816c8");
                AbstractFolderEntity[] persitenceFolders = parentFolder.AllFolderEntities;
                entity = persitenceFolders?.FirstOrDefault(s => s.EntityName.Contains("PersistentFolderTest"));
                Comment[] comments = CommentService.Instance.GetFolderComments(currentContext, entity.GetEntityId());
                Comment comment = comments.FirstOrDefault(s => s.CommentName == "TestingState");
                FrameworkUnitTestAssertion.Assert(comment != null, $"Comment should be added");
            }
            finally
            {
                new ORM<AbstractFolderEntity>().Delete(entity, true);
            }
        }
    }
}
