/*
 * Tracks in-flight service calls so that long-running ones can be seen in the debug log.
 * CreateApiCall registers a call under a new GUID string. The caller then passes that id to
 * OpeningChannel, CallingApi and Done, in that order. Each step advances the CallInfo state, which
 * throws on any step other than OpeningChannel taken from None. OpeningChannel puts the call on
 * the pending list, and Done drops it from both collections. LogPendings is a polling loop that
 * prints the pending list every interval, and syncObj guards both shared static collections.
 */
using TorveNor.ServiceLayer.Services.ServiceManagement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor
{
    public static class ClientsProfiler
    {
        private static Log log = new Log("[CLIENTS PROFILER]");
        private static object syncObj = new object();

        /// <summary>
        /// Every call created while Enabled, keyed by its id; an entry stays until Done succeeds
        /// for that id.
        /// </summary>
        private static Dictionary<string, CallInfo> calls = new Dictionary<string, CallInfo>();
        private static List<CallInfo> pendings = new List<CallInfo>();
        private static int profilingIntervalInSeconds = 10;
        public static int ProfilingIntervalInSeconds
        {
            get
            {
                return profilingIntervalInSeconds;
            }
            set
            {
                // Clamped to at least one second, so 0 or -5 becomes 1 and the sleep in
                // LogPendings never drops to zero.
                profilingIntervalInSeconds = Math.Max(1, value);
            }
        }

        public static bool Enabled { get; set; }

        /// <summary>
        /// Returns an empty id while disabled; if Enabled is turned on before that id reaches the
        /// other methods, they log it as unknown.
        /// </summary>
        public static string CreateApiCall(string contractTypeName, string methodName)
        {
            if (!Enabled)
                return "";

            string callId = Guid.NewGuid().ToString();
            CallInfo call = new CallInfo(contractTypeName, methodName);

            lock (syncObj)
            {
                calls.Add(callId, call);
            }

            return callId;
        }

        public static void OpeningChannel(string callId)
        {
            if (!Enabled)
                return;

            CallInfo call = FindCall(callId);
            if (call == null)
            {
                log.LogError(null, "call id '" + callId + "' doesn't exists");
                return;
            }

            // A call is only listed as pending once its channel is opening, so calls that were
            // created but never opened do not show in the log.
            // Throws if this call already left the None state, so OpeningChannel may run once per
            // call id.
            call.OpeningChannel();

            lock (syncObj)
            {
                pendings.Add(call);
            }
        }

        public static void CallingApi(string callId)
        {
            if (!Enabled)
                return;

            CallInfo call = FindCall(callId);
            if (call == null)
            {
                log.LogError(null, "call id '" + callId + "' doesn't exists");
                return;
            }

            call.CallingApi();
        }

        public static void Done(string callId)
        {
            if (!Enabled)
                return;

            CallInfo call = FindCall(callId);
            if (call == null)
            {
                log.LogError(null, "call id '" + callId + "' doesn't exists");
                return;
            }

            // Throws for a call still in None, and then the removal below is skipped, leaving the
            // entry in calls.
            call.Done();

            lock (syncObj)
            {
                calls.Remove(callId);
                pendings.Remove(call);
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

        /// <summary>
        /// Blocks its caller for as long as Enabled stays true; Enabled is checked before each
        /// sleep, so turning it off mid-sleep still yields one more listing.
        /// </summary>
        public static void LogPendings()
        {
            while (Enabled)
            {
                System.Threading.Thread.Sleep(ProfilingIntervalInSeconds * 1000);

                lock (syncObj)
                {
                    log.LogDebug(null, "[PENDING CALLS]");
                    // Sorts in place by method name, treating null as empty text so such calls
                    // sort first.
                    pendings.Sort((a, b) => (a.MethodName ?? "").CompareTo(b.MethodName ?? ""));

                    foreach (CallInfo info in pendings)
                    {
                        // Elapsed time runs from the CallInfo constructor, that is from
                        // CreateApiCall, not from OpeningChannel.
                        log.LogDebug(null, "{0}|{1}|{2}|{3}", info.MethodName, info.State, DateTime.Now - info.StartTime, info.ContractTypeName);
                    }
                    log.LogDebug(null, "[------------------------]");
                }
            }
        }
    }

    class CallInfo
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

            startTime = DateTime.Now;
            state = CallInfoState.None;
        }

        public void OpeningChannel()
        {
            if (state != CallInfoState.None)
                throw new Exception("Profiler Error. 'OpeningChannel' state is only valid when in 'None' state");

            state = CallInfoState.OpeningChannel;
        }

        /// <summary>
        /// Accepts any state except None, so repeating this step or running it after Done is
        /// allowed.
        /// </summary>
        public void CallingApi()
        {
            if (state == CallInfoState.None)
                throw new Exception("Profiler Error. 'CallingApi' state is not valid when in 'None' state");

            state = CallInfoState.CallingApi;
        }

        public void Done()
        {
            if (state == CallInfoState.None)
                throw new Exception("Profiler Error. 'Done' state is not valid when in 'None' state");

            state = CallInfoState.Done;
        }
    }
}
