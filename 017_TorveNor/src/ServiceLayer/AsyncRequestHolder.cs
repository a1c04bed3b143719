/*
 * Tracks asynchronous requests by id. RegisterNew hands out a new AsyncRequest, a worker later
 * marks it complete or failed by id, and clients ask for its status, error and result. Requests
 * held in the static cache are answered from memory. Any id not found there is looked up through
 * AgentService as agent instructions, so the same status, error and result calls also serve
 * requests run as agent work. Reading a cached result removes that request from the cache.
 */
using System;
using System.Reflection;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    public static class AsyncRequestHolder
    {
        /// <summary>
        /// Process-wide store of in-memory requests keyed by AsyncRequest.Id. Every method here
        /// reads or writes it, and a miss sends the query calls to AgentService instead.
        /// </summary>
        static TimeBoundCache<string, AsyncRequest> requestsDict = new TimeBoundCache<string, AsyncRequest>(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5), "AsyncRequestsCache") { DisposeExpiredItems = true };

        public static AsyncRequest RegisterNew()
        {
            var request = new AsyncRequest();
            // The request is stored before its id is handed out, so a completion call that arrives
            // for that id finds it.
            requestsDict[request.Id] = request;
            return request;
        }

        /// <summary>
        /// Marks a cached request complete. A null result leaves any ResultData already set in
        /// place. An unknown id is only logged as a warning, not thrown, so completing a request
        /// that is no longer cached does not fail the worker.
        /// </summary>
        public static void SetRequestComplete(string requestId, object result = null)
        {
            AsyncRequest request = null;
            if (requestsDict.TryGetValue(requestId, out request))
            {
                if(result != null)
                    request.ResultData = result;
                // Status is set before StopWait, so a GetRequestStatus caller that comes back from
                // Wait reads Complete rather than Pending.
                request.Status = RequestStatus.Complete;
                request.StopWait();
            }
            else
            {
                var log = new Log("AsyncService");
                log.Warn("request not found " + requestId);
            }
        }

        /// <summary>
        /// Same pattern as SetRequestComplete: it stores the message for GetRequestError and sets
        /// Failed before StopWait.
        /// </summary>
        public static void SetRequestFailed(string requestId, string errorMessage)
        {
            AsyncRequest request = null;
            if (requestsDict.TryGetValue(requestId, out request))
            {
                request.Error = errorMessage;
                request.Status = RequestStatus.Failed;
                request.StopWait();
            }
            else
            {
                var log = new Log("AsyncService");
                log.Warn("request not found " + requestId);
            }
        }

        /// <summary>
        /// A cached request must be Complete or Failed, or a LoggedException is thrown. Once read
        /// it is removed, so a second call for the same id falls through to AgentService.
        /// </summary>
        public static T GetRequestResult<T>(AbstractUserContext context, string requestId, string resultDataKey)
        {
            if (string.IsNullOrEmpty(requestId))
                throw new ArgumentNullException("requestId");

            AsyncRequest request = null;

            if (requestsDict.TryGetValue(requestId, out request))
            {
                if (request.Status != RequestStatus.Complete && request.Status != RequestStatus.Failed)
                {
                    throw new LoggedException(string.Format("Request {0} is not completed yet", requestId));
                }
                requestsDict.Remove(requestId);
                return (T)request.ResultData;
            }
            else
            {
                // Not cached: the value stored under resultDataKey is read from the agent
                // instructions. A null value and an empty array both end in default(T).
                object result = AgentService.Instance.GetAgentInstructionsData(context, requestId, resultDataKey);
                if (result != null && !(result is T))
                {
                    // Conversion runs only for a value that is not already a T and is either not
                    // an array or a non-empty array. Enums are parsed from the value's text and
                    // other types go through Convert.ChangeType. For example, a long 42 with T as
                    // int becomes the int 42, and an int 2 with an enum T parses "2" to the member
                    // whose value is 2.
                    if (!result.GetType().IsArray || result.GetType().IsArray && (result as Array).Length > 0)
                    {
                        var info = typeof(T).GetTypeInfo();
                        object convertValue = null;
                        if (info.IsEnum)
                        {
                            convertValue = Enum.Parse(typeof(T), result.ToString());
                        }
                        else
                        {
                            convertValue = Convert.ChangeType(result, typeof(T));
                        }
                        return (T)convertValue;
                    }
                }
                // Reached when the value already is a T, or is an empty array that skipped
                // conversion; only the first case returns here, by direct cast.
                if (result != null)
                {
                    if (!result.GetType().IsArray || result.GetType().IsArray && (result as Array).Length > 0)
                    {
                        return (T)result;
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// A cached Pending request waits once on the request itself, up to maxWaitTime. Complete
        /// or Failed returns at once.
        /// </summary>
        public static RequestStatus GetRequestStatus(AbstractUserContext context, string requestId, TimeSpan maxWaitTime)
        {
            if (string.IsNullOrEmpty(requestId))
                throw new ArgumentNullException("requestId");

            AsyncRequest request = null;

            if (requestsDict.TryGetValue(requestId, out request))
            {
                if(request.Status == RequestStatus.Pending)
                    request.Wait(maxWaitTime);
                return request.Status;
            }
            else
            {
                // Not cached: agent instructions must exist for the id, or a LoggedException is
                // thrown.
                var info = AgentService.Instance.GetAgentInstructionsById(context, requestId);
                if (info == null)
                    throw new LoggedException(string.Format("No request found {0}", requestId));


                // Polls the agent state once a second until it reads Failed or Complete or the
                // deadline passes. With maxWaitTime of 14 seconds that is about 14 reloads, and
                // the call can run past the deadline by one sleep plus one lookup. Any other state
                // maps to Pending.
                var endTime = DateTime.UtcNow.Add(maxWaitTime);
                while (info.State != "Failed" && info.State != "Complete" && DateTime.UtcNow < endTime)
                {
                    System.Threading.Thread.Sleep(1000);
                    info = AgentService.Instance.GetAgentInstructionsById(context, requestId);
                }
                if (info.State == "Complete")
                    return RequestStatus.Complete;
                else if (info.State == "Failed")
                    return RequestStatus.Failed;
                else
                    return RequestStatus.Pending;
            }

        }

        /// <summary>
        /// A cached request returns its stored message, which stays null unless SetRequestFailed
        /// set it. Otherwise the agent instructions must exist before their error is read.
        /// </summary>
        public static string GetRequestError(AbstractUserContext context, string requestId)
        {
            if (string.IsNullOrEmpty(requestId))
                throw new ArgumentNullException("requestId");

            AsyncRequest request = null;

            if (requestsDict.TryGetValue(requestId, out request))
            {
                return request.Error;
            }
            else
            {
                var info = AgentService.Instance.GetAgentInstructionsById(context, requestId);
                if (info == null)
                    throw new LoggedException(string.Format("No request found {0}", requestId));
                return AgentService.Instance.GetAgentInstructionsError(context, requestId);
            }
            
        }

        /// <summary>
        /// Runs GetRequestStatus as the system user with a total wait of interval times count. The
        /// defaults give 2000 × 7 = 14000 ms, i.e. 14 seconds, so the interval is only a factor in
        /// that total, not a polling period.
        /// </summary>
        internal static RequestStatus WaitForRequest(string requestId, int millisecondsInterval = 2000, int maxNumberOfCheck = 7)
        {
            return AsyncRequestHolder.GetRequestStatus(new SystemUserContext(), requestId, TimeSpan.FromMilliseconds(millisecondsInterval * maxNumberOfCheck));
        }
    }
}
