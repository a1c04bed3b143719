/*
 * Collects per-process activity counts into time buckets of about thirty seconds and writes each
 * finished bucket to rolling log files. CaptureHeartbeat holds the current HeartbeatData. Once the
 * bucket is older than thirty seconds, the next read of CurrentCaptureData swaps in a fresh one.
 * It then passes the old one to the CSV writer, only when the DynamicORM type can be resolved, and
 * to the profiler's detail writer if one is set. Callers count activity on the returned bucket
 * through its Add methods and counters; each bucket samples CPU, memory and session count once,
 * when it is constructed. Written buckets are also kept in a time-bound cache keyed by their event
 * time text, for later lookup. The static DISABLE_CAPTURE flag turns sampling, counting and
 * writing into no-ops.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.Profiler.Heartbeat
{
    public class CaptureHeartbeat
    {
        /// <summary>
        /// When true, new buckets skip all sampling, and Write, AddAPICall, AddFlowStartCall and
        /// GetUserCount return at once.
        /// </summary>
        public static bool DISABLE_CAPTURE = false;
        #region StaticProperties

        static HeartbeatData _current;
        static DateTime whenCaptured;


        /// <summary>
        /// Null until first read; the type lookup runs once and its result is kept.
        /// </summary>
        static bool? inServiceHostManager = null;

        public static bool InServiceHostManager
        {
            get
            {
                if (!inServiceHostManager.HasValue)
                {
                    inServiceHostManager = TypeUtilities.FindTypeByFullName("TorveNor.Data.ORMapper.DynamicORM", true) != null;
                    
                }
                return inServiceHostManager.Value;
            }
        }
		
        public static HeartbeatData CurrentCaptureData
        {
            get
            {
                if (_current == null)
                {
                    _current = new HeartbeatData();
                    whenCaptured = DateUtilities.FastNow();
                }
                HeartbeatData ret = _current;
                // Rollover check: a bucket created at 10:00:00 is still returned at 10:00:30, and
                // the first read after that replaces it. The old bucket (ret) is written after the
                // swap, so counts added from then on land in the new bucket.
                if (whenCaptured.AddSeconds(30) < DateUtilities.FastNow())
                {
                    _current = new HeartbeatData();
                    whenCaptured = DateUtilities.FastNow();
                    
                    if (InServiceHostManager)
                    {
                        ret.Write();
                    }
                    IProfilerDetailWriter writer = ProfilerService.DetailWriter;
                    if (writer != null)
                    {
                        writer.WriteHeartbeatData(ret);
                    }
                }
                // After a rollover this returns the new bucket, never the one just written.
                return _current;
            }
        }
        #endregion
    }

    [DataContract]
    public class HeartbeatData : IPlatformEntity
    {
        #region Protected Members

        /// <summary>
        /// Shared by all buckets; if creating it fails it stays null, so the next bucket tries
        /// again.
        /// </summary>
        static PerformanceCounter theCPUCounter = null;

        TimeSpan startTimeSpan;

        long memoryAllocation;
        long usedMem;

        float cpuPercent;

        static ToStringRollingWriter writer;
        static ToStringRollingWriter detailWriter;

        private static TimeBoundCache<string, HeartbeatData> HEARTBEATCACHE = new TimeBoundCache<string, HeartbeatData>(new TimeSpan(0, 30, 0), new TimeSpan(0,30,0));
        /// <summary>
        /// Per-name counts behind the detail log: API calls are keyed as name.s, and flow starts by
        /// flow name.
        /// </summary>
        ConcurrentDictionary<string, int> apiCalls = new ConcurrentDictionary<string, int>();
        ConcurrentDictionary<string, int> flowStarts = new ConcurrentDictionary<string, int>();
        #endregion

        #region Public Methods

        public HeartbeatData()
        {
            if (CaptureHeartbeat.DISABLE_CAPTURE)
                return;
            if (theCPUCounter == null)
            {
                try
                {
                    theCPUCounter = new PerformanceCounter("Process", "% Processor Time", System.Diagnostics.Process.GetCurrentProcess().ProcessName);

                    // The first bucket reads the counter right after creating it.
                    cpuPercent = theCPUCounter.NextValue();
                }
                catch (Exception e)
                {
                    LogConstants.SYSTEM.Error(e, "Could not establish CPU counter, system activity will be lost.");
                }
            }
            else
            {
                try
                {
                    cpuPercent = theCPUCounter.NextValue(); //we do this now because we don't want to hold up the service response because it took a while to start up the process.
                }
                catch
                {
                    // A CPU value of -1 marks a failed read on an existing counter.
                    cpuPercent = -1;
                }
            }

            try
            {
                startTimeSpan = AppDomain.CurrentDomain.MonitoringTotalProcessorTime; 
                // The monitoring figures are in bytes; integer division by 1,000,000 and then 10
                // gives units of 10,000,000 bytes, e.g. 257,000,000 bytes becomes 257, then 25. If
                // reading them throws, the error is only logged at debug level and the fields keep
                // 0.
                memoryAllocation = AppDomain.CurrentDomain.MonitoringTotalAllocatedMemorySize / 1000000 / 10;

                usedMem = AppDomain.CurrentDomain.MonitoringSurvivedMemorySize / 1000000 / 10;
  
            }
            catch (Exception ex)
            {
                if (LogConstants.SYSTEM.IsDebugEnabled)
                {
                    LogConstants.SYSTEM.Debug("Error fetching memory data: {0}", ex);
                }
            }

            // The session count is sampled here, once per bucket.
            UserCount = GetUserCount();
          }

        #region Public Properties
        [DataMember]
        public long AllocatedMemory
        { 
            get
            {
                return memoryAllocation;
            }
            set
            {
                //noop, needed for serialization to fill.
            }
        }

        [DataMember]
        public long UsedMemory
        {
            get
            {
                return usedMem;
            }
            set
            {
                //noop, needed for serialization to fill.

            }
        }

        /// <summary>
        /// The setter is a no-op; DataContract serializes the value but does not restore it.
        /// </summary>
        [DataMember]
        public float CPUPercent
        {
            get
            {
                return cpuPercent;
            }
            set
            {
                //noop, needed for serialization to fill.
            }
        }

        [DataMember]
        public DateTime EventDate
        {
            get;
            set;
        }

        [DataMember]
        public int NumberOfFlowStarts
        {
            get;
            set;
        }
        [DataMember]
        public int NumberOfFlowStepExecutions
        {
            get;
            set;
        }
        [DataMember]
        public int NumberOfAPICalls
        {
            get;
            set;
        }

        [DataMember]
        public int NumberOfRuleExecutions
        {
            get;
            set;
        }
        [DataMember]
        public int NumberOfJobStarts
        {
            get;
            set;
        }

        [DataMember]
        public int NumberOfThreadJobStarts
        {
            get;
            set;
        }
        [DataMember]
        public long UserCount
        {
            get;
            set;
        }

        public void Write()
        {
            if (CaptureHeartbeat.DISABLE_CAPTURE)
                return;

            if (writer == null)
            {
                string logDir = GetLogDirectoryPath();
                if (!Directory.Exists(logDir))
                    Directory.CreateDirectory(logDir);
                // Both writers are created together on the first write by any bucket. They live in
                // the Logs folder under the app base directory and are named after the app
                // domain's friendly name. The CSV header lists the columns in the order the line
                // below appends them.
                writer = new ToStringRollingWriter(logDir, GetLogFileBaseName() + ".Usage.csv"
                    , 500000, 5, "When,CPU,FlowStarts,FlowStepStarts,APICalls,RuleExecutions,JobStarts,ThreadJobStarts,AllocatedMemory,UsedMemory,UserCount", true);

                detailWriter = new ToStringRollingWriter(logDir, GetLogFileBaseName() + ".UsageDetails.log"
                   , 50000, 5);
            }

            // Stamps the bucket with the write time, not its creation time; that stamp is both the
            // cache key and the first CSV column.
            this.EventDate = DateUtilities.FastNow();

            // The key is DateTime.ToString() in the current culture, the same text
            // GetEntityShortName returns; two buckets written with the same text replace each
            // other in the cache.
            HEARTBEATCACHE[EventDate.ToString()] = this;
            
            StringBuilder sb = new StringBuilder();

            // DateTime is formatted with the current culture. The CPU value uses the invariant
            // culture, so a comma decimal mark cannot break the CSV columns.
            sb.Append(this.EventDate).Append(",");
            sb.Append(CPUPercent.ToString(CultureInfo.InvariantCulture)).Append(",");
            sb.Append(NumberOfFlowStarts).Append(",");
            sb.Append(NumberOfFlowStepExecutions).Append(",");
            sb.Append(NumberOfAPICalls).Append(",");
            sb.Append(NumberOfRuleExecutions).Append(",");
            sb.Append(NumberOfJobStarts).Append(",");
            sb.Append(NumberOfThreadJobStarts).Append(",");
            sb.Append(AllocatedMemory).Append(",");
            sb.Append(UsedMemory).Append(",");
            sb.Append(UserCount);

            writer.Write(sb.ToString());

            //Add a detail line
            if (this.apiCalls.Count > 0 || this.flowStarts.Count > 0)
            {
                detailWriter.Write("");
                detailWriter.Write(EventDate.ToString());
                detailWriter.Write("");

                if (this.apiCalls.Count != 0)
                {
                    detailWriter.Write(GetFormattedTextForAPICalls());
                }

                if (this.flowStarts.Count != 0)
                {
                    detailWriter.Write(GetFormattedTextForFlowStarts());
                }
            }

        }

        private string GetFormattedTextForFlowStarts()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("-- Flow Starts --").Append(Environment.NewLine);
            // Sorted by count, highest first, with one "name = count" line each; e.g. A=3 and B=7
            // print B = 7, then A = 3.
            foreach (KeyValuePair<string, int> kv in flowStarts.OrderByDescending(x => x.Value))
            {
                sb.Append(kv.Key).Append(" = ").Append(kv.Value).Append(Environment.NewLine);
            }
            string ret = sb.ToString();
            return ret;
        }

        private string GetFormattedTextForAPICalls()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("-- API Calls --").Append(Environment.NewLine);
            foreach (KeyValuePair<string, int> kv in apiCalls.OrderByDescending(x => x.Value))
            {
                sb.Append(kv.Key).Append(" = ").Append(kv.Value).Append(Environment.NewLine);
            }
            string ret = sb.ToString();
            return ret;
        }

        internal static HeartbeatData[] GetCachedData()
        {
            // Snapshot of the written buckets the time-bound cache still holds.
            return HEARTBEATCACHE.AllValues.ToArray();
        }

        /// <summary>
        /// The written bucket whose event time, as a string in whole seconds, is the given text;
        /// null when it is not (or no longer) cached.
        /// </summary>
        public static HeartbeatData GetHeartbeatDataByEventDate(string eventDate)
        {
            HeartbeatData data;
            if (string.IsNullOrEmpty(eventDate) || !HEARTBEATCACHE.TryGetValue(eventDate, out data))
                return null;
            return data;
        }

        public string GetEntityShortName()
        {
            return EventDate.ToString();
        }

        public string GetEntityDescription()
        {
            return "Heartbeat " + EventDate.ToString();
        }

        /// <summary>
        /// A heartbeat bucket offers no actions.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }

        long GetUserCount()
        {
            if (CaptureHeartbeat.DISABLE_CAPTURE)
                return 0;
            // Found by reflection. When the session service type cannot be resolved, the count is
            // reported as 1. Otherwise GetSessionCount is called on the result of its static
            // GetInstance, and it must return a boxed long for the cast.
            Type sessionType = TypeUtilities.FindTypeByFullName("TorveNor.ServiceLayer.Services.Session.SessionService", true);
            if (sessionType == null) return 1;
            object instance = sessionType.GetMethod("GetInstance").Invoke(null, null);
            long sessionCount = (long)sessionType.GetMethod("GetSessionCount").Invoke(instance, null);
            return sessionCount;
        }


        public void AddAPICall(string name, string s)
        {
            if (CaptureHeartbeat.DISABLE_CAPTURE)
                return;
            // The total and the per-key count rise together; the key joins both parts with a dot,
            // e.g. ("Orders", "Save") counts under "Orders.Save".
            NumberOfAPICalls++;
            string key = name + "." + s;
            int cnt = 0;
            // The first call for a key stores 1; later calls store the previous count plus one.
            if (apiCalls.TryGetValue(key, out cnt))
            {
                cnt++;
                apiCalls[key] = cnt;
            }
            else
            {
                apiCalls[key] = 1;
            }
        }

        public void AddFlowStartCall(string name)
        {
            if (CaptureHeartbeat.DISABLE_CAPTURE)
                return;
            // Same counting as AddAPICall, keyed by the flow name alone.
            NumberOfFlowStarts++;
            int cnt = 0;
            if (flowStarts.TryGetValue(name, out cnt))
            {
                cnt++;
                flowStarts[name] = cnt;
            }
            else
            {
                flowStarts[name] = 1;
            }
        }


        /// <summary>
        /// The flow starts section, a blank line, then the API calls section.
        /// </summary>
        private string GetFormattedTextForAllData()
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append(GetFormattedTextForFlowStarts());

            sb.Append(Environment.NewLine).Append(Environment.NewLine);

            sb.Append(GetFormattedTextForAPICalls());

            return sb.ToString();
        }
        
        string GetLogDirectoryPath()
        {
            // Logs folder under the app domain's base directory; Write creates it if it is
            // missing.
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Logs");
        }
        string GetLogFileBaseName()
        {
            return System.AppDomain.CurrentDomain.FriendlyName;
        }
        #endregion
    }

    #endregion
}
