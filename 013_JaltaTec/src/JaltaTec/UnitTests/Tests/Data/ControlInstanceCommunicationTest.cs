/*
 * Checks that an InstanceAwareEventData wrapping an ActionMessage can be written to bytes by
 * WritableHelper and read back with its action name intact.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Messaging;
using System;

namespace JaltaTec.UnitTests.Tests.Data
{
    public class ControlInstanceCommunicationTest : IUnitTest
    {
        #region InstanceAwareDataWritableTest

        [TestMethod("Writable can write InstanceAwareEventData")]
        public void InstanceAwareDataWritableTest()
        {

            //Setup
            ActionMessage message = new ActionMessage()
            {
                ActionName = "Test"
            };
            // The message goes in as object; the check below reads it back from Value and casts it
            // to ActionMessage again.
            InstanceAwareEventData data = new InstanceAwareEventData((object)message);

            //Perform Test
            byte[] bytes = WritableHelper.Write(data);
            // Read must rebuild the wrapped value from the bytes alone; if Value comes back null
            // or as another type, the as-cast gives null and the name comparison fails.
            InstanceAwareEventData readData = WritableHelper.Read<InstanceAwareEventData>(bytes); //should be able to read this in

            //Validation
            FrameworkUnitTestAssertion.Assert((readData.Value as ActionMessage)?.ActionName == message.ActionName, string.Format("Action Message expected: Test. Received: {0}", readData?.Value) );

            //Cleanup - N/A

        }

        #endregion
    }
}
