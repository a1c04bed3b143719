using System.ServiceModel;
using System.ServiceModel.Description;

namespace TorveNor.ServiceLayer.Services.Ping
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [ServiceContract(ConfigurationName = "TorveNor.ServiceLayer.Services.Ping.IPingService")]
    public interface IPingService
    {
        [OperationContract(Action = "http://tempuri.org/IPingService/TestConnection", ReplyAction = "http://tempuri.org/IPingService/TestConnectionResponse")]
        [FaultContract(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action = "http://tempuri.org/FrameworkFaultAction", Name = "FrameworkFault", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
        void TestConnection();
    }
}
