/*
 * Declares the WCF service contracts for account synchronization: a user instance accepts synced
 * accounts, and the control instance accepts syncs and returns accounts by instance id.
 */
using System;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ServerManagement {
    [ServiceContract]
    public interface IUserInstanceAccounts {
        [OperationContract]
        void Sync(AccountSync[] accounts);
    }

    [ServiceContract]
    public interface IControlInstanceAccounts {
        [OperationContract]
        void Sync(String instanceId, AccountSync[] accounts);
        [OperationContract]
        AccountInfo[] GetInstanceAccounts(string instanceId);
    }
}
