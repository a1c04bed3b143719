/*
 * Declares the WCF contract that returns an instance's modules, as strings, by instance id.
 */
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ServerManagement {
    [ServiceContract]
    public interface IModulesSynchronization {
        [OperationContract]
        string[] GetModulesForInstance(string instanceId);
    }
}
