/*
 * WCF service contract for REST API tests. Only SimpleInputsViaGetTest carries OperationContract,
 * so only it is exposed as a service operation.
 */
using System;
using System.ServiceModel;

namespace JaltaTec.UnitTests.Tests.Portal
{
    [ServiceContract]
    public interface IRestAPITestService
    {
        [OperationContract()]
        void SimpleInputsViaGetTest(string stringValue, bool boolValue, int intValue, DateTime dateTimeValue);

        string TestDifferentParameterNamesInInterface(string interfaceName);

    }

}
