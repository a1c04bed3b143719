/*
 * Stores one existing comment entity and checks that both the before-save and after-save markers
 * were recorded in the unit test controller. Tokens are cleared before loading and again in
 * finally. Markers left by other tests therefore cannot satisfy these assertions, and this test
 * leaves none behind even when an assertion throws.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design
{
    public class EntityActionsTests : IUnitTest
    {
        private const string TestEntityId = "353c57d6-6954-11e6-9c89-002713cdf0f6";
        private const string TokenName = "EntityActionsToken";

        private const string BeforeSaveFlowId = "f6313747-694b-11e6-9c89-002713cdf0f6";
        private const string AfterSaveFlowId = "5a8f81de-6950-11e6-9c89-002713cdf0f6";

        public void EntityBeforeAfterSave()
        {
            UnitTestController.ClearTokens();
            // The entity is fetched by a fixed id through the generic base service interface, so
            // that record must exist in the test data.
            var entity = ((IBaseEntityService<Comment>)CommentService.Instance).GetByID(UserContextHolder.GetCurrent(), TestEntityId);
            try
            {
                entity.Store();
                FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("BeforeEntitySave"),
                    "BeforeEntitySave flow seems to be Not executed");
                FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("AfterEntitySave"),
                    "AfterEntitySave flow seems to be Not executed");
            }
            finally
            {
                UnitTestController.ClearTokens();
            }
        }
    }
}
