/*
 * Service registered as "RestAPITestService" for IRestAPITestService; one method takes four typed
 * inputs and does nothing, the other returns its argument unchanged.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;

namespace JaltaTec.UnitTests.Tests.Portal
{
    [AutoRegisterService("RestAPITestService", typeof(IRestAPITestService))]
    public class RestAPITestService : IRestAPITestService
    {
        [IgnoreAccessRestrictions]
        public void SimpleInputsViaGetTest(string stringValue, bool boolValue, int intValue, DateTime dateTimeValue)
        {
            
        }
        public string TestDifferentParameterNamesInInterface(string intanceName)
        {
            return intanceName;
        }
    }
}
