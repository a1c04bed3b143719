/*
 * Tracks client API calls from creation to completion so that calls still in progress can be
 * logged at intervals. A caller gets an id from CreateApiCall, then reports OpeningChannel,
 * CallingApi and Done with that id in that order; CallInfo throws if CallingApi or Done arrive
 * before OpeningChannel. The static collections are shared across threads and guarded by syncObj.
 * LogPendings runs a blocking loop that, every interval, writes out each call that has opened a
 * channel but not yet finished.
 */
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TorveNor
{
    public static class ClientsProfiler
    {
        private static Log log = new Log("[CLIENTS PROFILER]");
        
        private static object syncObj = new object();
        /// <summary>
        /// Every call created while enabled, keyed by its generated id. An entry leaves only
        /// through Done, so a call that is never reported done stays here.
        /// </summary>
        private static Dictionary<string, CallInfo> calls = new Dictionary<string, CallInfo>();
        /// <summary>
        /// Calls that have reached OpeningChannel but not Done. A call that was created but never
        /// opened is never listed by LogPendings.
        /// </summary>
        private static List<CallInfo> pendings = new List<CallInfo>();        
    

        private static int profilingIntervalInSeconds = 10;
        /// <summary>
        /// Values below one are clamped, so setting 0 or -5 stores 1.
        /// </summary>
        public static int ProfilingIntervalInSeconds { get { return profilingIntervalInSeconds; } set { profilingIntervalInSeconds = Math.Max(1, value); } }
        public static bool Enabled { get; set; }

        public static string CreateApiCall(string contractTypeName, string methodName)
        {
            // While disabled, the id is an empty string and nothing is recorded. If that id is
            // passed later, once profiling is enabled, no call is found and only an error is
            // logged.
            if (!ClientsProfiler.Enabled)
                return "";

            string callId = Guid.NewGuid().ToString();
            CallInfo callInfo = new CallInfo(contractTypeName, methodName);

            lock (syncObj)
            {
                calls.Add(callId, callInfo);
            }

            return callId;
        }
        public static void OpeningChannel(string callId)
        {
            if (!ClientsProfiler.Enabled)
                return;

            // The lookups here and in CallingApi and Done read calls under syncObj while other
            // threads may add or remove entries.
            CallInfo call = FindCall(callId);
            if (call == null)
                log.LogError(null, "call id '" + callId + "' doesn't exists");
            else
            {
                // The state change comes before the add, so a second OpeningChannel on the same
                // call throws before the call could be added to pendings twice.
                call.OpeningChannel();
                lock (syncObj)
                {
                    pendings.Add(call);
                }
            }
        }
        public static void CallingApi(string callId)
        {
            if (!ClientsProfiler.Enabled)
                return;

            CallInfo call = FindCall(callId);
            if (call == null)
                log.LogError(null, "call id '" + callId + "' doesn't exists");
            else
                call.CallingApi();
        }
        public static void Done(string callId)
        {
            if (!ClientsProfiler.Enabled)
                return;

            CallInfo call = FindCall(callId);
            if (call == null)
                log.LogError(null, "call id '" + callId + "' doesn't exists");
            else
            {
                call.Done();
                lock (syncObj)
                {
                    // Removing the call from both collections ends its tracking. A second Done
                    // with the same id finds nothing and only logs an error.
                    calls.Remove(callId);
                    pendings.Remove(call);
                }
            }
        }

        private static CallInfo FindCall(string callId)
        {
            CallInfo call;
            lock (syncObj)
            {
                calls.TryGetValue(callId, out call);
            }
            return call;
        }

        public static void LogPendings()
        {
            // Blocks the calling thread until Enabled turns false. The interval is read again each
            // cycle, so a new value applies from the next sleep; with the default of 10 the thread
            // sleeps 10000 ms between reports.
            while (ClientsProfiler.Enabled)
            {
                System.Threading.Thread.Sleep(ClientsProfiler.ProfilingIntervalInSeconds * 1000);
                lock (syncObj)
                {
                    log.LogDebug(null, "[PENDING CALLS]");
                    // Sorts the shared list in place by method name, treating null as an empty
                    // string.
                    pendings.Sort((a, b) => (a.MethodName??"").CompareTo(b.MethodName??""));
                    foreach (CallInfo call in pendings)
                    {
                        // The third column is the time since the call was created, not since its
                        // channel opened.
                        log.LogDebug(null, "{0}|{1}|{2}|{3}", call.MethodName, call.State, DateTime.Now - call.StartTime, call.ContractTypeName);
                    }
                    log.LogDebug(null, "[------------------------]");
                }
            }
        }
    }

    internal class CallInfo
    {
        private DateTime startTime;
        private CallInfoState state;
        private string contractTypeName;
        private string methodName;

        public string ContractTypeName { get { return contractTypeName; } }
        public string MethodName { get { return methodName; } }
        public DateTime StartTime { get { return startTime; } }
        public CallInfoState State { get { return state; } }

        public CallInfo(string contractTypeName, string methodName)
        {
            this.contractTypeName = contractTypeName;
            this.methodName = methodName;
            this.startTime = DateTime.Now;            
            this.state = CallInfoState.None;
        }

        /// <summary>
        /// OpeningChannel is allowed only from None. CallingApi and Done are allowed from any other
        /// state, so they may repeat or come in either order.
        /// </summary>
        public void OpeningChannel()
        {
            if (state != CallInfoState.None)
                throw new Exception("Profiler Error. 'OpeningChannel' state is only valid when in 'None' state");
            state = CallInfoState.OpeningChannel;
        }
        public void CallingApi()
        {
            if(state == CallInfoState.None)
                throw new Exception("Profiler Error. 'CallingApi' state is not valid when in 'None' state");
            state = CallInfoState.CallingApi;
        }
        public void Done()
        {
            if(state == CallInfoState.None)
                throw new Exception("Profiler Error. 'Done' state is not valid when in 'None' state");
            state = CallInfoState.Done;
        }
    }
}
