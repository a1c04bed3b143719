/*
 * Looks up a FrameworkUnitTestResult from an id of the form ClassName|MethodName among
 * UnitTestController's recorded results. A NamedNullEntity is returned when nothing matches.
 */
using TorveNor.ServiceLayer;
using System;
using System.Linq;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class FrameworkUnitTestResultFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            var className = id.Split('|')[0];
            var methodName = id.Split('|')[1];
            // If a test has several results, the order of GetAllTestResults decides which one is
            // returned.
            var item = UnitTestController.GetAllTestResults().FirstOrDefault(i => i.ClassName == className && i.MethodName == methodName);
            return (IPlatformEntity)item ?? new NamedNullEntity("Unit Test Result Not Found");
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FrameworkUnitTestResult), this);
        }
    }
}
