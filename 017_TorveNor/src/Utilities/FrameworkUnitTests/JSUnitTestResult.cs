/*
 * Describes a JS-type unit test result whose type always reads as JS and which offers one action,
 * "Run All", that reruns its TestClass through UnitTestController.RunNUnitTest. Assigning
 * UnitTestType has no effect.
 */
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using NVelocity.App;
using NVelocity;
using TorveNor.Utilities.Xml;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    [DataContract]
	public class JSUnitTestResult : FrameworkUnitTestResult
    {
        [DataMember]
        public override FrameworkUnitTestType UnitTestType 
        {
            get => FrameworkUnitTestType.JS;
            // The setter ignores the value, so assignment or deserialization cannot move the type
            // away from JS.
            set 
            { 
            
            } 
        }

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Returns a one-element array: a primary action at order 0 that calls ReRunTests when
            // invoked.
            return new List<BaseActionType>()
            {
                new SimpleAction("Run All", null, ReRunTests){DisplayType = ActionDisplayType.Primary, Order = 0},
            }.ToArray();
        }

        private void ReRunTests()
        {
            // Only TestClass is supplied; the other arguments are passed as null or zero.
            UnitTestController.RunNUnitTest(TestClass, null, null, 0, null);
        }
    }
}
