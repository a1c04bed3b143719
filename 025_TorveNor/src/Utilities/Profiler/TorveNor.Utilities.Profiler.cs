/*
 * Holds the data of a profiling session and the steps that start and end one. ThreadProfilingSteps
 * forwards flow-level calls to ProfilerService. A ProfileSession keeps its ProfileResult entries
 * in one dictionary, keyed by profile name for top-level results and by parent id plus name for
 * nested ones, so the same name under different parents stays separate. The Results setter
 * rebuilds those keys after deserialization. One constructor also starts a background thread that
 * samples processor time each second until End is called. ProfileTime and ProfileTypeData are
 * serializable records, and BaseProfiledObject reports its own creation and finalization to
 * ProfilerService.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using Newtonsoft.Json;
using TorveNor.Design.Flow;

namespace TorveNor.Utilities.Profiler
{

    [AutoRegisterMethodsOnClass(true, "Flow Management", "Profiling")]
    public static class ThreadProfilingSteps
    {
        public static bool IsFlowProfilingOn()
        {
            return ProfilerService.IsThreadProfilingOn();
        }

        public static bool IsFullProfilingOn()
        {
            return ProfilerService.IsFullProfilingOn();
        }

        public static void StartThreadProfileSession(string name, int maxLengthInMin = 5, int ignoreBelowMilliseconds = 5, bool onlyProfileTopLevelServiceMethods = false, ThreadProfileEndBehavior endBehavior = ThreadProfileEndBehavior.WriteToLog)
        {
            // Minutes become a TimeSpan, e.g. the default 5 gives 00:05:00; the other settings
            // pass through unchanged.
            ProfilerService.StartThreadProfileSession(name, TimeSpan.FromMinutes(maxLengthInMin), ignoreBelowMilliseconds, onlyProfileTopLevelServiceMethods, endBehavior);
        }

        public static string EndThreadProfileSession()
        {
            return ProfilerService.EndThreadProfileSession();
        }

    }
    
	[DataContract]
	public class ProfileSession
    {
        /// <summary>
        /// Keys are profileName for top-level entries and parentId + profileName for nested ones;
        /// the lookup methods and the Results setter all use this scheme.
        /// </summary>
        ConcurrentDictionary<string, ProfileResult> results = new ConcurrentDictionary<string, ProfileResult>();

        List<ProcessorUsage> processor = new List<ProcessorUsage>();

        private string name;

        public ProfileSession()
        {

        }

        public ProfileSession(string name, DateTime endedOn, bool captureMemory = false)
        {
            this.name = name;
            this.endedOn = endedOn;
            this.CaptureMemoryDetails = captureMemory;
            // The thread is a background thread, so it does not keep the process alive; it runs
            // RecordProcessor until End sets endIt. Only this constructor starts it.
            Thread processorThread = new Thread(new ThreadStart(RecordProcessor)){IsBackground = true};
            processorThread.Start();
        }

        public ProfileResult GetResultByParentAndName(ProfilerType t, String parentId, String profileName)
        {
            ProfileResult results = null;

            // A hit returns the stored entry as it is; the Session reference is set only on the
            // creation path below.
            if (this.results.TryGetValue(parentId + profileName, out results))
            {
                return results;
            }


            if (results == null)
            {
                results = new ProfileResult();
                results.ProfileName = profileName;
                results.ParentId = parentId;
                // New entries get a sequential GUID as Id, which nested entries later carry as
                // their ParentId.
                results.Id = SequentialGuid.NewGuid().ToString();
                results.Type = t;

                // GetById scans every result, so each new nested entry costs a linear search; if
                // the parent is unknown, NestingLevel is not set here.
                ProfileResult parent = GetById(parentId);
                if (parent != null)
                {
                    results.NestingLevel = parent.NestingLevel + 1;
                }
                // TryAdd keeps any entry already stored under the key; the entry built here is
                // still returned.
                this.results.TryAdd(parentId + profileName, results);
            }
            results.Session = this;
            return results;
        }

        public ProfileResult GetById(String id)
        {
            return Results.FirstOrDefault(r => r.Id == id);
        }

        public ProfileResult GetTopLevelResultByName(ProfilerType t, String profileName)
        {
            ProfileResult results = null;
            // Top-level entries are keyed by name alone and have no ParentId, which
            // GetTopLevelResults relies on.
            if (this.results.TryGetValue(profileName, out results))
            {
                return results;
            }


            if (results == null)
            {
                results = new ProfileResult();
                results.Id = SequentialGuid.NewGuid().ToString();
                results.ProfileName = profileName;
                results.Type = t;
                this.results.TryAdd(profileName, results);
            }
            results.Session = this;
            return results;
        }

        #region Public Proeprties

		[DataMember]
		public ThreadProfileEndBehavior EndBehavior { get; set; }


		[DataMember]
        public int IgnoreBelow
        {
            get { return ignoreBelow; }
            set { ignoreBelow = value; }
        }
        /// <summary>
		/// Tell the profiler to ignore nested methods from services (so we're recording what the user experiences).
		/// </summary>
		[DataMember]
        public bool OnlyProfileTopLevelServiceMethods
        {
            get { return onlyProfileTopLevelServiceMethods; }
            set { onlyProfileTopLevelServiceMethods = value; }
        }

		[DataMember]
        public List<ProcessorUsage> Processor
        {
            get { return processor; }
            set { processor = value; }
        }
		
		[DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
		[DataMember]
        public ProfileResult[] Results
        {
            get {

                // Deserialized results may lack the back reference to their session; if the first
                // entry has none, every entry gets it before the array is returned.
                if (results.Count > 0 && results.First().Value.Session == null)
                {
                    Array.ForEach<ProfileResult>(this.results.Values.ToArray(), s => s.Session = this);
                }
                return this.results.Values.ToArray(); 
            }
            set 
			{ 
				// turn our ProfileResult[] into profileResult as concurrent dictionary.  We will key this by the ParentId+ResultName, allowing us to effectively 
				//distinguish between nested service calls to the same service, for different parents.

                if (results == null) results = new ConcurrentDictionary<string, ProfileResult>();
                // Same key scheme as the lookup methods: a root named "Load" keys as "Load", and a
                // child of parent id "p1" named "Load" keys as "p1Load". For a repeated key the
                // last entry wins.
                foreach (ProfileResult p in value)
                {
                    if (p.ParentId == null)
                    {
                        results[p.ProfileName] = p;
                    }
                    else
                    {
                        results[p.ParentId + p.ProfileName] = p;
                    }
                }
                Array.ForEach<ProfileResult>(this.results.Values.ToArray(), s => s.Session = this);
            }
        }
		

        [DataMember]
        public DateTime StartedOn
        {
            get { return startedOn; }
            set { startedOn = value; }
        }
		
		[DataMember]
        public DateTime EndedOn
        {
            get { return endedOn; }
            set { endedOn = value; }
        }
		
		[DataMember]
        public string ComputerName
        {
            get { return computerName; }
            set { computerName = value; }
        }
		
		[DataMember]
        public string IpAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }
		
		[DataMember]
        public bool CaptureMemoryDetails { get; set; }
       #endregion

        int ignoreBelow = 5;
        /// <summary>
        /// Defaults: IgnoreBelow is 5 and top-level-only profiling is on, unless a setter or
        /// StartThreadProfileSession changes them.
        /// </summary>
        bool onlyProfileTopLevelServiceMethods = true;
        /// <summary>
        /// Set when the object is constructed; the StartedOn setter can replace it.
        /// </summary>
        DateTime startedOn = DateUtilities.Now();
        DateTime endedOn;
        string computerName;
        string ipAddress;
        /// <summary>
        /// The sampler thread reads this each second. After End sets it, the sampler finishes its
        /// current sleep, adds one more sample and stops.
        /// </summary>
        bool endIt = false; //indicated profiling is complete and we should end the recorder for processor usage

        public void End()
        {
            // EndedOn records the actual end time, replacing the value passed to the constructor.
            EndedOn = DateUtilities.Now();
            endIt = true;
        }

        private void RecordProcessor()
        {
            // Each sample is the processor time used since the previous one, in ms: a total of
            // 1,200 ms and then 1,450 ms a second later records 250.
            TimeSpan ts = AppDomain.CurrentDomain.MonitoringTotalProcessorTime;
            while (!endIt)
            {
                System.Threading.Thread.Sleep(1000);
                TimeSpan current = AppDomain.CurrentDomain.MonitoringTotalProcessorTime;
                Processor.Add(new ProcessorUsage() { Value = current.Subtract(ts).TotalMilliseconds, When = DateUtilities.Now() });
                ts = current;
            }
        }

        public static ProfileSession[] GetSessions(FileData file)
        {
            try
            {
                JsonSerializer serializer = new JsonSerializer();
                // Tries JSON first, reading the bytes as UTF-8; any failure falls back to
                // DataContract XML over the same bytes, and an error there propagates.
                StringReader sr = new StringReader(Encoding.UTF8.GetString(file.Contents));
                return serializer.Deserialize<ProfileSession[]>(new JsonTextReader(sr));
            }
            catch
            {
                DataContractSerializer x = new DataContractSerializer(typeof(ProfileSession[]));
                using (MemoryStream strm = new MemoryStream(file.Contents))
                {
                    return (ProfileSession[])x.ReadObject(strm);
                }
            }
        }

        public ProfileResult[] GetTopLevelResults()
        {
            // Top-level entries are those without a ParentId; Array.Sort uses ProfileResult's own
            // comparison, and Reverse turns it into descending order.
            ProfileResult[] ret = Results.Where(r => r.ParentId == null).ToArray();
            Array.Sort(ret);
            Array.Reverse(ret);
            return ret;
        }

        /// <summary>
        /// Gives the session a new sequential GUID as SessionId; unlike the (name, endedOn)
        /// constructor, it starts no sampler thread.
        /// </summary>
        public ProfileSession(String name)
        {
            this.name = name;
            this.SessionId = SequentialGuid.NewGuid().ToString();
        }

        [DataMember]
        public String SessionId { get; set; }

        ThreadProfileEndBehavior endBehavior;

        ConcurrentDictionary<string, ProfileResult> resultsById = new ConcurrentDictionary<string, ProfileResult>();

        ConcurrentDictionary<string, ProfileResult> resultsByParentAndName = new ConcurrentDictionary<string, ProfileResult>();
    }
    
	[DataContract]
	public class ProfileTime
    {
		[DataMember]
        public double Milliseconds
        {
            get { return _milliseconds; }
            set { _milliseconds = value; }
        }

		/// <summary>
		/// Memory used between start and end, or 0 when no start value was recorded or memory fell:
		/// start 1,000 and end 1,500 give 500, start 1,500 and end 1,000 give 0. It is not a
		/// DataMember and is recomputed from the two stored values.
		/// </summary>
		public long TotalMemory
        {
            get 
            {
                if (memoryAtStart == 0)
                    return 0;
                if (memoryAtStart > memoryAtEnd)
                    return 0;
                return memoryAtEnd - memoryAtStart;
            }
        }

		[DataMember]
        public DateTime When { get; set; }
		
        [DataMember]
        public long MemoryAtStart
        {
            get { return memoryAtStart; }
            set { memoryAtStart = value; }
        }
		
        [DataMember]
        public long MemoryAtEnd
        {
            get { return memoryAtEnd; }
            set { memoryAtEnd = value; }
        }
		
		[DataMember]
		public string UserSessionName { get; set; }

        long memoryAtStart;

        long memoryAtEnd;
		
		double _milliseconds;

		public ProfileTime()
		{}
    }
    
	[DataContract]
    public class ProfileTypeData
    {
        string typeName;
		int count;

        [DataMember]
        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }
		
        [DataMember]
        public int Count
        {
            get { return count; }
            set { count = value; }
        }

    }

	[TorveNor.Utilities.Data.ReflectionSize]
	[DataContract]
	public class BaseProfiledObject
	{
		public BaseProfiledObject()
        {
            // Every instance is reported to ProfilerService. When profiling is on and the loaded
            // session captures memory details, the type's full name is also recorded on the entry
            // at the top of profileStack.
            ProfilerService.ObjectCreated(this);
            if (ProfilerService.IsProfilingOn() && ProfilerService.GetLoadedSession().CaptureMemoryDetails)
            {
                ProfilerService.profileStack.Peek().ObjectCreated(GetType().FullName);

            }
        }

        /// <summary>
        /// Counted out of ProfilerService.counts when the collector finalizes the instance.
        /// </summary>
        ~BaseProfiledObject()
        {
            ProfilerService.ObjectDisposed(this);
        }
    }

   
}
