/*
 * Bundles a failed method call's exception, attempt count, contract type name and method name. The
 * constructor stores each argument as given, and all four properties remain settable afterwards.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    public class ShowMethodRetryDialogMessage
    {
        public ShowMethodRetryDialogMessage(Exception ex,int attemptsMade, string contractTypeName, string methodName)
        {
            Exception = ex;
            AttemptsMade = attemptsMade;
            ContractTypeName = contractTypeName;
            MethodName = methodName;
        }

        public Exception Exception { get; set; }
        public int AttemptsMade { get; set; }
        public string ContractTypeName { get; set; }
        public string MethodName { get; set; }
    }
}
