/*
 * Resolves a FrameworkUnitTest from an id of the form ClassName|MethodName by searching
 * UnitTestController's test list. Initialize registers it with PlatformEntityFetcher for that
 * type.
 */
using TorveNor.ServiceLayer;
using System;
using System.Linq;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class AllFrameworkUnitTestFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            var className = id.Split('|')[0];
            var methodName = id.Split('|')[1];
            var item = UnitTestController.GetAllUnitTests().FirstOrDefault(i => i.ClassName == className && i.MethodName == methodName);
            // When nothing matches, a NamedNullEntity comes back instead of null.
            return (IPlatformEntity)item ?? new NamedNullEntity("Entity Not Found");
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FrameworkUnitTest), this);
        }
    }
}
