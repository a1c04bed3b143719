/*
 * WCF contract for polling a request by its id string. It returns the request's status, its status
 * with a TimeSpan limit, or its error text.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer
{
    [ServiceContract]
    public interface IAsyncService
    {
        [OperationContract]
        RequestStatus GetRequestStatus(AbstractUserContext context, string requestId);

        /// <summary>
        /// Same as GetRequestStatus but bounded by maxTime.
        /// </summary>
        [OperationContract]
        RequestStatus GetRequestStatusWithTimeout(AbstractUserContext context, string requestId, TimeSpan maxTime);

        [OperationContract]
        string GetRequestError(AbstractUserContext context, string requestId);
    }
}
