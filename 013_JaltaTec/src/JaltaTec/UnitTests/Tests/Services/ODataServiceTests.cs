/*
 * Holds a static array of thirty flow id strings and one test method, RunTestFlows, whose only
 * step is passing null to AssertTestMissing.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services
{
    public class ODataServiceTests : IUnitTest
    {
        /// <summary>
        /// Thirty ids in GUID text form, listed two per line; the field is static, so a single
        /// array is shared across all instances of the test class.
        /// </summary>
        static string[] flowIds = new string[] {
            "a02f7c76-6994-11e8-ac88-9cb6d0d53f40", "dc8a268e-6994-11e8-ac88-9cb6d0d53f40",
            "23f9bb43-6996-11e8-ac88-9cb6d0d53f40", "24952024-699b-11e8-ac88-9cb6d0d53f40",
            "9b0171e2-699d-11e8-ac88-9cb6d0d53f40", "fc790284-699d-11e8-ac88-9cb6d0d53f40",
            "3c30c6de-699e-11e8-ac88-9cb6d0d53f40", "bd1eeab0-699f-11e8-ac88-9cb6d0d53f40",
            "b99fd563-699c-11e8-ac88-9cb6d0d53f40", "8c2d1b79-699e-11e8-ac88-9cb6d0d53f40",
            "f656382b-69a0-11e8-ac88-9cb6d0d53f40", "284360ca-69a2-11e8-ac88-9cb6d0d53f40",
            "64d046c1-69a2-11e8-ac88-9cb6d0d53f40", "7ef31dd1-69a0-11e8-ac88-9cb6d0d53f40",
            "7a04de13-69a4-11e8-ac88-9cb6d0d53f40", "b915a50e-69a5-11e8-ac88-9cb6d0d53f40",
            "09c893f6-69a7-11e8-ac88-9cb6d0d53f40", "7f807972-69a5-11e8-ac88-9cb6d0d53f40",
            "c44a5bb4-69a6-11e8-ac88-9cb6d0d53f40", "4e4b5312-69a7-11e8-ac88-9cb6d0d53f40",
            "4f60ad5e-dbaf-11e8-8633-9cb6d0d53f40", "aa177089-dbaa-11e8-8633-9cb6d0d53f40",
            "131762d6-dbab-11e8-8633-9cb6d0d53f40", "98d9e11f-69ac-11e8-ac88-9cb6d0d53f40",
            "c2619c46-69ab-11e8-ac88-9cb6d0d53f40", "cbf31364-69ac-11e8-ac88-9cb6d0d53f40",
            "5311d009-69ad-11e8-ac88-9cb6d0d53f40", "9d6348d9-68ce-11e8-ac88-9cb6d0d53f40",
            "6b223b66-68ca-11e8-ac88-9cb6d0d53f40", "192d8844-68d4-11e8-ac88-9cb6d0d53f40"
        };

        /// <summary>
        /// The outcome rests only on what AssertTestMissing does with a null argument; no service
        /// call or further check follows.
        /// </summary>
        public void RunTestFlows()
        {
            FrameworkUnitTestAssertion.AssertTestMissing(null);
        }
    }
}
