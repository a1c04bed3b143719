using System;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Carries what a retry dialog needs to show for a failed service call: the error, how many
    /// attempts were already made, and which contract and method were being called.
    /// </summary>
    public class ShowMethodRetryDialogMessage
    {
        public ShowMethodRetryDialogMessage(Exception ex, int attemptsMade, string contractTypeName, string methodName)
        {
            this.Exception = ex;
            this.AttemptsMade = attemptsMade;
            this.ContractTypeName = contractTypeName;
            this.MethodName = methodName;
        }

        public Exception Exception { get; set; }
        public int AttemptsMade { get; set; }
        public string ContractTypeName { get; set; }
        public string MethodName { get; set; }
    }


    /// <summary>
    /// Has no members; the message type alone signals that the retry dialog should close.
    /// </summary>
    public class CloseMethodRetryDialogMessage
    {

        public CloseMethodRetryDialogMessage()
        {
        }
    }

    /// <summary>
    /// Methods can be retried if the service method is decorated with MethodRetrySafeAttribute.
    /// Methods with side effects cannot be retried because the server method may have already been called,
    /// each time the client makes an attempt.
    /// 
    /// Read-only methods to be flagged as retry-safe retryable methods are supposed to meet these
    /// conditions:
    /// 1) They cannot have any side effects, even though they also may not have a void return.
    /// 2) Their return must be serializable. The method data contract will be attempted to be serialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MethodRetrySafeAttribute : Attribute
    {
        public MethodRetrySafeAttribute()
        {
        }
    }
}
