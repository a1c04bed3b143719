/*
 * Collects the timings of named operations into profile sessions and reports them as text or as
 * serialized XML. ProfilerService keeps one process-wide session and, for each thread, an optional
 * thread session. StartProfile pushes a ProfileObject onto the calling thread's stack and attaches
 * it to a ProfileResult looked up by parent and name. That same object must then go to
 * RecordEndProfile, which adds its time, created types and details to the result and pops it. A
 * ProfileResult finds its parents and children through its session by id, and it caches its totals
 * until its count of times changes. Ending a session writes a text summary file and can also store
 * the session's XML through a type found by name at run time.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Utilities.Data;
using System.Text;
using System.Threading;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Profiler
{
    /// <summary>
    /// Holds every call made with one type and name under one parent: each call adds a ProfileTime,
    /// and the totals, minimum, maximum and average are worked out from that list. Only the
    /// DataMember properties are serialized. The session link is not, so Session must be set again
    /// after deserializing, before Children, Parents or TopParent are read.
    /// </summary>
    [DataContract]
    public class ProfileResult : IComparable
    {
        /// <summary>
        /// Used to look up parents by id and to find children among the session's results. It is
        /// null for objects made with the parameterless constructor until Session is set.
        /// </summary>
        private ProfileSession session;
        [DataMember]
        public int ExpectedTime { get { return _expectedTime;  }set { _expectedTime = value;  } }
        [DataMember]
        public string Id { get { return id; } set { id = value; } }
        [DataMember]
        public string ParentId { get { return parentId; } set { parentId = value; } }
        private string id;
        private string parentId;
        [DataMember]
        public int NestingLevel { get { return nestingLevel; } set { nestingLevel = value; } }
        [DataMember]
        public ProfilerType Type { get { return type; } set { type = value; } }
        [DataMember]
        public string ProfileName { get { return profileName; } set { profileName = value; } }
        private ProfilerType type;
        private string profileName;
        private int _expectedTime;
        /// <summary>
        /// A value of -1 marks these two totals as stale. NeedsRecalc sets it, and the getters
        /// recompute the total on their next read.
        /// </summary>
        private int _millisecondsWithChildren = 0;
        private int _millisecondsWithoutChildren = 0;
        /// <summary>
        /// Number of session results seen when children was last built. Children is rebuilt
        /// whenever the session's result count differs from it.
        /// </summary>
        private int childCount = 0;
        private ProfileResult[] children;
        private object _timesLock = new object();
        /// <summary>
        /// DataContractSerializer creates objects without running constructors or field
        /// initializers, so _timesLock can be null after deserialization; this getter creates the
        /// lock on first use. The same lock also guards createdTypes and the cached totals.
        /// </summary>
        private object timesLock { get { if (_timesLock == null) _timesLock = new object(); return _timesLock; } }

        private object _detailsLock = new object();
        /// <summary>
        /// Creates the lock on first use, as timesLock does, here for the details list.
        /// </summary>
        private object detailsLock { get { if (_detailsLock == null) _detailsLock = new object(); return _detailsLock; } }

        [DataMember]
        public ProfileTime[] Times
        {
            get
            {
                // Returns a copy, so a caller can enumerate it while other threads keep adding
                // times. When times is null, as on a deserialized result that lacks it, the result
                // is an empty array.
                lock (timesLock)
                    return times == null ? new ProfileTime[] { } : times.ToArray();
            }
            set
            {
                lock (timesLock ?? new object())
                    times = new List<ProfileTime>(value);
            }
        }

        [DataMember]
        public ProfileTypeData[] CreatedTypes
        {
            get
            {
                // Null only when createdTypes was never initialized, as on a deserialized result
                // without this member; the readers below then fall back to an empty array.
                return createdTypes?.ToArray();
            }
            set
            {
                // A null value is stored as an empty list, so AddCreatedTypes can still add to it
                // afterwards.
                createdTypes = new List<ProfileTypeData>(value ?? new ProfileTypeData[] { });
            }
        }

        /// <summary>
        /// Merges by TypeName. The incoming count is added into an existing entry, so Foo=3 plus
        /// Foo=2 gives a single Foo=5; a new type is added as the passed object itself. The merge
        /// runs under timesLock, not under a lock of its own.
        /// </summary>
        public void AddCreatedTypes(ProfileTypeData[] typeData)
        {
            lock (timesLock)
            {
                foreach (var td in typeData)
                {
                    var existing = createdTypes.FirstOrDefault(ct => ct.TypeName == td.TypeName);
                    if (existing != null)
                    {
                        existing.Count += td.Count;
                    }
                    else
                    {
                        createdTypes.Add(td);
                    }
                }
            }
        }

        /// <summary>
        /// Adding a time changes times.Count, so the next read of a total sees the change through
        /// NeedsRecalc and recomputes.
        /// </summary>
        public void AddTime(ProfileTime time)
        {
            lock(timesLock)
                times.Add(time);
        }

        [DataMember]
        public ProfilerDetail[] Details
        {
            get
            {
                lock(detailsLock)
                    return details == null ? new ProfilerDetail[] { } : details.ToArray();
            }
            set
            {
                lock(detailsLock)
                    details = new List<ProfilerDetail>(value);
            }
        }

        /// <summary>
        /// Appends the details as given, with no merging of equal messages, so one result can hold
        /// many details with the same text.
        /// </summary>
        public void AddDetails(ProfilerDetail[] newDetails)
        {
            lock (detailsLock)
            {
                details.AddRange(newDetails);
            }
        }

        /// <summary>
        /// Names of the ancestors joined by " &gt; ", from the root down to the direct parent. A
        /// result under Query, which is under Request, gives "Request &gt; Query"; a top-level
        /// result gives an empty string.
        /// </summary>
        public string Parents
        {
            get 
            {
                // Cached after the first walk; NeedsRecalc clears the cache when a new time
                // arrives.
                if (parents != null)
                    return parents;
                if (parentId == null)
                    return "";

                List<String> parentNames = new List<string>();

                var pr = this;
                while(pr != null && pr.ParentId != null)
                {
                    // An id not found in the session gives null: "Unknown Parent" is recorded for
                    // it and the walk stops there.
                    var parent = session.GetById(pr.parentId);
                    if (parent != null &&!String.IsNullOrEmpty(parent.profileName))
                    {
                        parentNames.Add(parent.profileName);
                    }
                    else
                    {
                        parentNames.Add("Unknown Parent");
                    }
                    pr = parent;
                }

                // Names were gathered nearest parent first, so they are reversed to read from the
                // root down.
                parents = String.Join(" > ", parentNames.ToArray().Reverse());

                return parents;
            }
        }

        /// <summary>
        /// Name of the outermost ancestor; a top-level result returns its own name.
        /// </summary>
        public string TopParent
        {
            get
            {
                if (topParent != null)
                    return topParent;
                if (parentId == null)
                    return profileName;

                var pr = this;
                while (pr != null && pr.ParentId != null)
                {
                    // Each step overwrites topParent with the name of the ancestor just found, so
                    // after the walk it holds the last one reached. Unlike parents, this cache is
                    // never cleared by NeedsRecalc.
                    pr = session.GetById(pr.parentId);
                    
                    if (pr != null)
                    {
                        topParent = pr.profileName;
                    }
                }
                return topParent;
            }
        }

        /// <summary>
        /// These initializers do not run for deserialized objects, which is why the getters above
        /// check for null.
        /// </summary>
        string parents = null;
        string topParent = null;
        List<ProfileTime> times = new List<ProfileTime>();
        List<ProfilerDetail> details = new List<ProfilerDetail>();
        int nestingLevel = 1;

        List<ProfileTypeData> createdTypes = new List<ProfileTypeData>();

        public ProfileResult()
        {

        }

        /// <summary>
        /// Results made this way can reach their parents and children at once, with no later
        /// Session assignment.
        /// </summary>
        public ProfileResult(ProfileSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Number of times at the last check; when times.Count differs from it, calls were added
        /// since then.
        /// </summary>
        private int calcCount = 0;
        /// <summary>
        /// Marks both totals and the parent path as stale whenever calls were added since the last
        /// check. Callers already hold timesLock; locking it again on the same thread is allowed
        /// because Monitor locks are re-entrant.
        /// </summary>
        private void NeedsRecalc()
        {
            lock (timesLock)
            {
                if (calcCount != times.Count)
                {
                    _millisecondsWithChildren = -1;
                    _millisecondsWithoutChildren = -1;

                    parents = null;

                    calcCount = times.Count;
                }
            }
        }

        /// <summary>
        /// Time spent in this result itself: its total less the totals of its children. A total of
        /// 120 ms with children at 50 and 30 ms gives 40 ms.
        /// </summary>
        public int MillisecondsWithoutChildren
        {
            get
            {
                lock (timesLock)
                {
                    // With no times the total is 0 as well, so it is returned without walking the
                    // children.
                    if (Count == 0)
                        return MillisecondsWithChildren;
                    NeedsRecalc();

                    if (_millisecondsWithoutChildren == -1)
                    {
                        int total = 0;
                        // Each child's MillisecondsWithChildren takes that child's own lock while
                        // this one is still held.
                        var ch = Children.ToArray();
                        foreach (var c in ch)
                        {
                            if (c != null)
                                total += c.MillisecondsWithChildren;
                        }
                        _millisecondsWithoutChildren = MillisecondsWithChildren - total;
                    }

                    return _millisecondsWithoutChildren;
                }
            }
        }

        /// <summary>
        /// Sum of all recorded call durations, each cut to whole milliseconds before it is added,
        /// so 10.6 and 20.7 give 30.
        /// </summary>
        public int MillisecondsWithChildren
        {
            get
            {
                lock (timesLock)
                {
                    // times is null only on a deserialized result that lacks it.
                    if (times == null)
                        return 0;
                    NeedsRecalc();

                    if (_millisecondsWithChildren == -1)
                    {
                        _millisecondsWithChildren = 0;
                        var t = times.ToArray();
                        foreach (var lt in t)
                        {
                            if (lt != null)
                                _millisecondsWithChildren += (int)lt.Milliseconds;
                        }
                    }

                    return _millisecondsWithChildren;
                }
            }
        }

        /// <summary>
        /// Raw durations with their fractions kept, for the minimum and maximum.
        /// </summary>
        double[] AllTimes
        {
            get
            {
                lock (timesLock)
                {
                    return times.Select(t => t.Milliseconds).ToArray();
                }
            }
        }

        /// <summary>
        /// Goes through Times, so it takes timesLock and copies the list on every read.
        /// </summary>
        public int Count { get { return Times.Length; } }

        /// <summary>
        /// Objects created while this was profiled, as recorded for it; without children, less
        /// the objects its child results recorded (the way MillisecondsWithoutChildren is reckoned).
        /// </summary>
        public int GetCreatedTypeCount(bool withChildren)
        {
            int total = (CreatedTypes ?? new ProfileTypeData[0]).Sum(t => t.Count);
            if (withChildren)
                return total;

            // Takes away each child's whole-subtree total. Here 10 objects recorded, with children
            // at 4 and 3, gives 3.
            foreach (var c in Children.ToArray())
            {
                if (c != null)
                    total -= c.GetCreatedTypeCount(true);
            }
            return total;
        }

        /// <summary>
        /// The types created while this was profiled with their counts; without children, less
        /// what its child results recorded of each type (as GetCreatedTypeCount reckons), leaving
        /// out types that then count nothing.
        /// </summary>
        public ProfileTypeData[] GetAllCreatedTypes(bool withChildren)
        {
            // Duplicate entries for one type are summed into a single count.
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (ProfileTypeData t in CreatedTypes ?? new ProfileTypeData[0])
            {
                int count;
                counts.TryGetValue(t.TypeName, out count);
                counts[t.TypeName] = count + t.Count;
            }
            if (!withChildren)
            {
                foreach (var c in Children.ToArray())
                {
                    if (c == null)
                        continue;
                    foreach (ProfileTypeData t in c.GetAllCreatedTypes(true))
                    {
                        // Only types that this result also recorded are reduced. Own Foo=5 and
                        // Bar=2 with a child holding Foo=5 and Baz=1 leaves Foo at 0, and Baz is
                        // skipped.
                        if (counts.ContainsKey(t.TypeName))
                            counts[t.TypeName] -= t.Count;
                    }
                }
            }
            // Types reduced to zero or below are left out, so the example above returns only
            // Bar=2.
            return counts.Where(c => c.Value > 0).Select(c => new ProfileTypeData() { TypeName = c.Key, Count = c.Value }).ToArray();
        }

        /// <summary>
        /// Calls and time per user session name, the users that spent most time first, at most
        /// maxUsers of them.
        /// </summary>
        public ProfileUserData[] GetAllUserTiming(int maxUsers)
        {
            // Calls with no user session name are not counted. Durations are summed as doubles,
            // and the sum is then cut to a long.
            return Times.Where(t => t.UserSessionName != null)
                .GroupBy(t => t.UserSessionName)
                .Select(g => new ProfileUserData() { UserID = g.Key, Count = g.Count(), UserTime = (long)g.Sum(t => t.Milliseconds) })
                .OrderByDescending(u => u.UserTime)
                .Take(maxUsers)
                .ToArray();
        }

        /// <summary>
        /// True when all calls together took less than 5 ms.
        /// </summary>
        public bool Insignificant { get { return this.MillisecondsWithChildren < 5; } }

        /// <summary>
        /// Returns -1 when there are no calls; otherwise the first element of a sorted copy of the
        /// raw durations.
        /// </summary>
        public double MinTime
        {
            get
            {
                if (this.Count == 0)
                    return -1;

                var times = AllTimes;
                Array.Sort(times);
                return times[0];
            }
        }

        /// <summary>
        /// Returns -1 when there are no calls; otherwise the last element of a sorted copy.
        /// </summary>
        public double MaxTime
        {
            get
            {
                if (this.Count == 0)
                    return -1;

                var times = AllTimes;
                Array.Sort(times);
                return times[times.Length - 1];
            }
        }

        public double AvgTime
        {
            get
            {
                if (this.Count == 0)
                    return -1;

                // Divides the truncated whole-millisecond total, so calls of 10.6 and 20.7 ms
                // average 15, not 15.65.
                return (double)this.MillisecondsWithChildren / (double)this.Count;
            }
        }

        /// <summary>
        /// Distinct, non-null user session names taken from this result's calls.
        /// </summary>
        public string[] GetUserSessionNames()
        {
            if (this.Count == 0) return new string[]{};
            
            return times.Where(t=>t.UserSessionName!=null).Select(us => us.UserSessionName).Distinct().ToArray();
        }

        /// <summary>
        /// Reads and fills the same cached fields as MillisecondsWithoutChildren, so both return
        /// the same value.
        /// </summary>
        public int GetMillisecondsWithoutChildren(string sessionName)
        {
            lock (timesLock)
            {
                if (this.Count == 0)
                    return MillisecondsWithChildren;
                NeedsRecalc();

                if (_millisecondsWithoutChildren == -1)
                {
                    int total = 0;
                    foreach (var c in this.Children)
                    {
                        total += c.MillisecondsWithChildren;
                    }
                    _millisecondsWithoutChildren = MillisecondsWithChildren - total;
                }

                return _millisecondsWithoutChildren;
            }
        }

        /// <summary>
        /// Shares the cache with MillisecondsWithChildren, so both return the same total.
        /// </summary>
        public int GetMillisecondsWithChildren(string sessionName)
        {
            lock (timesLock)
            {
                if (times == null)
                    return 0;
                NeedsRecalc();

                if (_millisecondsWithChildren == -1)
                {
                    _millisecondsWithChildren = 0;
                    foreach (var lt in times)
                    {
                        _millisecondsWithChildren += (int)lt.Milliseconds;
                    }
                }

                return _millisecondsWithChildren;
            }
        }

        private double[] GetAllTimes(string sessionName)
        {
            // this should handle num sessions == 0
            return times.Select(t => t.Milliseconds).ToArray();
        }

        public int GetCount(string sessionName)
        {
            // this handles num sessions == 0.  As there would be no times entries
            return Times.Length;
        }

        public bool GetInsignificant(string sessionName)
        {
            return this.MillisecondsWithChildren < 5;
        }

        /// <summary>
        /// Follows the same rules as MinTime: -1 when there are no calls, otherwise the smallest
        /// raw duration.
        /// </summary>
        public double GetMinTime(string sessionName)
        {
            if (this.Count == 0)
                return -1;
            
            var times = AllTimes;
            Array.Sort(times);
            return times[0];
        }

        /// <summary>
        /// Follows the same rules as MaxTime: -1 when there are no calls, otherwise the largest raw
        /// duration.
        /// </summary>
        public double GetMaxTime(string sessionName)
        {
            if (this.Count == 0)
                return -1;
            
            var times = AllTimes;
            Array.Sort(times);
            return times[times.Length - 1];
        }

        public double GetAvgTime(string sessionName)
        {
            if (this.Count == 0)
                return -1;

            return (double)this.MillisecondsWithChildren / (double)this.Count;
        }

        /// <summary>
        /// Must be set on deserialized results before Children, Parents or TopParent are read.
        /// </summary>
        public ProfileSession Session { get { return this.session; } set { session = value; } }

        /// <summary>
        /// Results in the session whose ParentId equals this id, largest total first.
        /// </summary>
        public ProfileResult[] Children 
        { 
            get 
            {
                // Rebuilt only when the session's result count changes, so a child whose total
                // grows keeps its old place until a new result is added.
                if (children == null || childCount != session.Results.Length)
                {
                    children = session.Results.Where(s => s.ParentId == this.id).ToArray();
                    childCount = session.Results.Length;
                    // Array.Sort orders by CompareTo, smallest total first, and Reverse then puts
                    // the largest first.
                    Array.Sort(children);

                    Array.Reverse(children);
                }
                return children;
            } 
        }

        /// <summary>
        /// Sum of each call's TotalMemory divided by 1024 in integer division, so 3000 gives 2; the
        /// text output labels it kb.
        /// </summary>
        public long TotalMemory
        {
            get
            {
                long totalMemory = 0;
                Array.ForEach(Times, t => totalMemory += t.TotalMemory);
                return totalMemory/1024;
            }
        }
        #region IComparable Members

        /// <summary>
        /// Orders results by total time; anything that is not a ProfileResult compares as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if(obj is ProfileResult)
            {
                return this.MillisecondsWithChildren.CompareTo((obj as ProfileResult).MillisecondsWithChildren);
            }
            return 0;
        }

        #endregion
    }

    /// <summary>
    /// Number of live instances of one type, for ProfilerService.counts.
    /// </summary>
    public class LiveObjectCount
    {
        /// <summary>
        /// Kept as a field on a class so that Interlocked can update it in place while the
        /// dictionary holds the object.
        /// </summary>
        public int count;
    }

    /// <summary>
    /// currentSession is shared by the whole process. threadLoadedSession, profileStack and
    /// userSessionName are separate for each thread. loadedSession keeps the last full session, or
    /// one read by LoadXML, so it can still be reported after it ends.
    /// </summary>
    public static class ProfilerService
    {
        #region Public Methods

        /// <summary>
        /// Serializes session changes, the recording of calls and the text and XML output across
        /// threads.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Stored for the calling thread only, and captured along with the stack by ProfileContext.
        /// </summary>
        public static void SetUserSessionName(string name)
        {
            userSessionName = name;
        }

        /// <summary>
        /// True only when the calling thread has a thread session.
        /// </summary>
        public static bool IsThreadProfilingOn()
        {
            return threadLoadedSession != null;
        }

        public static bool IsFullProfilingOn()
        {
            return currentSession != null;
        }

        /// <summary>
        /// Checks to see if any (thread or full) profiling is on
        /// </summary>
        /// <returns></returns>
        public static bool IsProfilingOn()
        {            
            return currentSession != null || threadLoadedSession != null;
        }

        /// <summary>
        /// Checks to see if the current profiling type is on
        /// </summary>
        /// <returns></returns>
        public static bool IsProfilingOn(ProfilerType type)
        {
            return currentSession != null || threadLoadedSession != null;
        }

        /// <summary>
        /// Used to determine if any profile session was started this app domain 
        /// </summary>
        /// <returns></returns>
        public static bool HasProfilingData()
        {
            // True after a full session starts or after LoadXML, and it stays true once the
            // session ends; only ClearProfileSessions resets it.
            return loadedSession != null;
        }
        
        /// <summary>
        /// Does nothing when a full session or this thread's session is already running. The
        /// session's end time is now plus maxLength, and StartProfile ends it on the first profiled
        /// call after that time.
        /// </summary>
        public static void StartThreadProfileSession(string name, TimeSpan maxLength, int ignoreBelow, bool onlyProfileTopLevelServiceMethods, ThreadProfileEndBehavior endBehavior)
        {
            lock (lockObject)
            {
                if (currentSession == null && threadLoadedSession == null)
                {
                    // The false argument turns memory capture off for thread sessions.
                    threadLoadedSession = new ProfileSession(name, DateUtilities.Now().Add(maxLength), false);
                    threadLoadedSession.IgnoreBelow = ignoreBelow;
                    threadLoadedSession.OnlyProfileTopLevelServiceMethods = onlyProfileTopLevelServiceMethods;
                    threadLoadedSession.EndBehavior = endBehavior;
                }
            }
        }

        /// <summary>
        /// Profiles every call of the thread, not only top-level service methods.
        /// </summary>
        public static void StartThreadProfileSession(string name, TimeSpan maxLength, int ignoreBelow, ThreadProfileEndBehavior endBehavior)
        {
            StartThreadProfileSession(name, maxLength, ignoreBelow, false, endBehavior);
        }

        public static string EndThreadProfileSession()
        {
            lock (lockObject)
            {
                if (threadLoadedSession == null)
                {
                    return "No Thread Session In Progress";
                }
                threadLoadedSession.End();

                var session = threadLoadedSession;

                // The session is detached before anything is written, so profiling calls on this
                // thread stop feeding it.
                threadLoadedSession = null;

                // Summary files go to a ProfileResults folder under the base directory, which is
                // created if missing.
                var filePath = Path.Combine(TorveNor.ServiceLayer.BaseDirectoryConstant.BaseDirectory, "ProfileResults");

                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                // The file name is the session name with invalid characters stripped, passed
                // through FileUtilities.MakeUniqueFileName.
                string fileName = Path.Combine(filePath, FileUtilities.MakeUniqueFileName(Path.Combine(filePath, StringUtils.StripInvalidCharactersFromLanguageName(session.Name)+".txt")));

                File.WriteAllText(fileName, GetAsText(session));

                // The text file is always written; the end behavior decides where a further copy
                // goes.
                if (session.EndBehavior == ThreadProfileEndBehavior.WriteToDatabase)
                {

                    // The store type is found by its full name at run time and used only through
                    // reflection; a null lookup skips storage.
                    Type profileStoreType = TypeUtilities.FindTypeByFullName("TorveNor.Utilities.Profiler.Control.ProfileResults", true);
                    if (profileStoreType != null)
                    {
                        var profileResults = Activator.CreateInstance(profileStoreType);
                        // The entity name joins the session name and its start time; ResultData
                        // receives the serialized session bytes.
                        DataUtilities.SetValue(profileResults, "EntityName", "[Thread Profile] " + session.Name + " -- " + session.StartedOn.ToString());
                        DataUtilities.SetValue(profileResults, "ResultData", GetAsXML(session));

                        profileResults.GetType().GetMethod("SaveProfileResults").Invoke(profileResults, null);
                    }
                }
                else if (session.EndBehavior == ThreadProfileEndBehavior.WriteToLog)
                {
                    var log = new Log("Profiler Result");
                    log.Info(GetAsText(session));
                }
                // Returns the text summary; when no thread session runs, the message above is
                // returned instead.
                var textOutput = GetAsText(session);
                
                return textOutput;
            }
        }

        /// <summary>
        /// Starts a session that runs until EndProfileSession; depth is a ProfilerDepth value.
        /// </summary>
        public static void StartProfileSession(string name, int depth)
        {
            // Runs until DateTime.MaxValue with no time threshold. Only top-level service calls
            // are profiled unless depth equals ProfilerDepth.All.
            StartProfileSession(name, DateTime.MaxValue, 0, depth != (int)ProfilerDepth.All);
        }

        /// <summary>
        /// Any running full session is replaced, not ended or saved. The new session also becomes
        /// the loaded session.
        /// </summary>
        public static void StartProfileSession(string name, DateTime until, int ignoreBelow, bool onlyProfileTopLevelServiceMethods, bool captureMemory = false)
        {
            lock (lockObject)
            {
                currentSession = new ProfileSession(name, until, captureMemory);
                currentSession.IgnoreBelow = ignoreBelow;
                currentSession.OnlyProfileTopLevelServiceMethods = onlyProfileTopLevelServiceMethods;
                loadedSession = currentSession;
                // Clears only the calling thread's thread session, since that field is separate
                // for each thread.
                threadLoadedSession = null;
            }
        }

        /// <summary>
        /// Ends the running full session if there is one, then always reports loadedSession: it
        /// writes the text file, stores the XML through the reflected store type and calls
        /// SendFolderChangedMessage.
        /// </summary>
        public static void EndProfileSession()
        {
            lock(lockObject)
            {
                if (currentSession != null)
                {
                    currentSession.End();
                }
                // Cleared before writing, so calls from other threads find no full session and
                // StartProfile returns null for them.
                currentSession = null;

                var filePath = Path.Combine(TorveNor.ServiceLayer.BaseDirectoryConstant.BaseDirectory, "ProfileResults");

                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                string fileName = Path.Combine(filePath, FileUtilities.MakeUniqueFileName(Path.Combine(filePath, StringUtils.StripInvalidCharactersFromLanguageName(GetLoadedSession().Name) + ".txt")));

                File.WriteAllText(fileName, GetAsText());

                Type profileStoreType = TypeUtilities.FindTypeByFullName("TorveNor.Utilities.Profiler.Control.ProfileResults", true);
                if (profileStoreType != null)
                {
                    var profileResults = Activator.CreateInstance(profileStoreType);
                    DataUtilities.SetValue(profileResults, "EntityName", loadedSession.Name  + " -- " + loadedSession.StartedOn.ToString());
                    DataUtilities.SetValue(profileResults, "ResultData", GetAsXML());
                    
                    profileResults.GetType().GetMethod("SaveProfileResults").Invoke(profileResults, null);
                }

                Type clientEventType = TypeUtilities.FindTypeByFullName("TorveNor.ServiceLayer.Services.ClientEvents.ClientEventService", true);

                if (clientEventType != null)
                {
                    // The method is static, so it is invoked with a null target.
                    clientEventType.GetMethod("SendFolderChangedMessage").Invoke(null, new object[] { "PROFILER_FOLDER_ID" });
                }
            }
        }

        /// <summary>
        /// Ends the profile session in progress and saves its data the way that session asks: a
        /// thread session on this thread first, otherwise the running session. Nothing happens
        /// when no session is in progress.
        /// </summary>
        public static void SaveProfileData()
        {
            if (threadLoadedSession != null)
            {
                EndThreadProfileSession();
            }
            else if (currentSession != null)
            {
                EndProfileSession();
            }
        }

        /// <summary>
        /// Run by ProfileSummaryJob every minute: a running session whose end time has passed is
        /// ended, which writes its text summary and stores its results, even when nothing has been
        /// profiled since (StartProfile only ends it on the next profiled call).
        /// </summary>
        public static void SummarizeCurrentSession()
        {
            lock (lockObject)
            {
                // EndProfileSession takes lockObject again; the lock is re-entrant on the same
                // thread.
                if (currentSession != null && currentSession.EndedOn < DateUtilities.Now())
                {
                    EndProfileSession();
                }
            }
        }

        /// <summary>
        /// Drops the full and loaded sessions without ending or writing them; thread sessions are
        /// left as they are.
        /// </summary>
        public static void ClearProfileSessions()
        {
            loadedSession = null;
            currentSession = null;
        }

        #endregion

        #region Private Support
        
        /// <summary>
        /// Each thread has its own value; other threads see null.
        /// </summary>
        [ThreadStatic]
        internal static ProfileSession threadLoadedSession;
        [ThreadStatic]
        internal static Stack<ProfileObject> profileStack;
        private static ProfileSession loadedSession;
        private static ProfileSession currentSession;

        /// <summary>
        /// The full session takes precedence over this thread's session.
        /// </summary>
        public static ProfileSession ActiveSession { get { return currentSession ?? threadLoadedSession; } }

        [ThreadStatic]
        internal static string userSessionName;

        /// <summary>
        /// Instances of each BaseProfiledObject type created in this process and not yet finalized.
        /// </summary>
        public static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, LiveObjectCount> counts = new System.Collections.Concurrent.ConcurrentDictionary<Type, LiveObjectCount>();

        internal static void ObjectCreated(object obj)
        {
            // GetOrAdd creates the counter the first time a type is seen, and Interlocked keeps
            // concurrent increments from being lost. Counts are kept per exact runtime type.
            Interlocked.Increment(ref counts.GetOrAdd(obj.GetType(), t => new LiveObjectCount()).count);
        }

        internal static void ObjectDisposed(object obj)
        {
            LiveObjectCount liveCount;
            // A type that was never counted is left alone, so no counter is created here.
            if (counts.TryGetValue(obj.GetType(), out liveCount))
                Interlocked.Decrement(ref liveCount.count);
        }

        /// <summary>
        /// The user the calls on this thread run for, as first registered on it.
        /// </summary>
        [ThreadStatic]
        internal static string currentUserId;

        /// <summary>
        /// Set on this thread when a service call was left out of profiling (DoNotProfile).
        /// </summary>
        [ThreadStatic]
        internal static bool excludeInProfile;
        /// <summary>
        /// Captures this thread's stack, session and user name, so that another thread can carry on
        /// under the same parents by setting them. The stack is the same object, not a copy. Both
        /// get and set work only while a full session runs: get then returns null and set is
        /// ignored; setting null is ignored too.
        /// </summary>
        public static Tuple<Stack<ProfileObject>, ProfileSession, string> ProfileContext
        {
            get
            {
                if (currentSession == null)
                    return null;
                // The thread session is returned in preference to the full one.
                return new Tuple<Stack<ProfileObject>, ProfileSession, string>(profileStack, threadLoadedSession ?? currentSession, userSessionName);
            }
            set
            {
                if (currentSession != null)
                {
                    if (value != null)
                    {
                        profileStack = value.Item1;
                        threadLoadedSession = value.Item2;
                        userSessionName = value.Item3;
                    }
                }
            }
        }

        /// <summary>
        /// Works only while a full session runs: get returns null and set is ignored otherwise.
        /// </summary>
        public static ProfileSession CurrentThreadSession
        {
            get 
            {
                if (currentSession == null)
                    return null;
                return threadLoadedSession ?? currentSession;
            }
            set
            {
                if (currentSession != null)
                    threadLoadedSession = value;
            }
        }

        /// <summary>
        /// Returns the object to pass to RecordEndProfile, or null when nothing is to be recorded.
        /// Repeated calls with the same type, name and parent share one ProfileResult, whose count
        /// then grows.
        /// </summary>
        public static ProfileObject StartProfile(ProfilerType type, string profileName, string details = null, int depth = 0)
        {
            // Checked before lockObject is taken, so the lock is never taken when no session runs.
            if (currentSession == null && threadLoadedSession == null)
                return null;
            if (String.IsNullOrEmpty(profileName))
                return null;
            lock (lockObject)
            {
                
                // When either session asks for top-level service methods only, a service call with
                // nonzero depth is dropped.
                if (type == ProfilerType.Service
                    && ((currentSession != null && currentSession.OnlyProfileTopLevelServiceMethods)
                        || threadLoadedSession != null && threadLoadedSession.OnlyProfileTopLevelServiceMethods)
                    && depth != 0)
                    return null;

                // Newlines become spaces, so statements that differ only in line breaks share one
                // result.
                profileName = profileName.Replace(System.Environment.NewLine, " ");

                // Each space-separated token that starts with @ becomes @param, so calls that
                // differ only in parameter names share one result. "where id = @id" becomes "where
                // id = @param ", with a trailing space; a token such as "(@id)" does not start
                // with @ and is kept.
                if (type == ProfilerType.Database && profileName.Contains("@"))
                {
                    string newName = "";
                    Array.ForEach(profileName.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries), s => newName += (s.StartsWith("@") ? "@param" : s) + " ");
                    profileName = newName;
                }
                else if (type == ProfilerType.Database && profileName.Contains(":"))
                {
                    // Does the same for tokens that start with ':', and is only reached when the
                    // name contains no '@' at all.
                    string newName = "";
                    Array.ForEach(profileName.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries), s => newName += (s.StartsWith(":") ? "@param" : s) + " ");
                    profileName = newName;
                }

                // A session past its end time is ended here, on the first profiled call after that
                // time, and its summaries are written while this call waits.
                if (currentSession != null && currentSession.EndedOn < DateUtilities.Now())
                {
                    EndProfileSession();
                }
                if (threadLoadedSession != null && threadLoadedSession.EndedOn < DateUtilities.Now())
                {
                    EndThreadProfileSession();
                }

                // Either session may have been ended just above.
                if (currentSession == null && threadLoadedSession == null)
                    return null;

                // Each thread's stack is created the first time that thread profiles something.
                if (profileStack == null) profileStack = new Stack<ProfileObject>();

                ProfileObject parent = null;
                if (profileStack.Count != 0)
                {
                    parent = profileStack.Peek();
                }

                // Memory details are captured when either session asks for them.
                ProfileObject profileObject = new ProfileObject(type, profileName, details, (currentSession != null && currentSession.CaptureMemoryDetails) || (threadLoadedSession != null && threadLoadedSession.CaptureMemoryDetails));

                if (parent != null)
                {
                    profileObject.ParentId = parent.Id;

                    // The full session takes precedence when both exist.
                    if(currentSession != null)
                        profileObject.Result = currentSession.GetResultByParentAndName(type, parent.Id, profileName);
                    else if(threadLoadedSession != null)
                        profileObject.Result = threadLoadedSession.GetResultByParentAndName(type, parent.Id, profileName);
                }
                else
                {
                    if(currentSession != null)
                        profileObject.Result = currentSession.GetTopLevelResultByName(type, profileName);
                    else if(threadLoadedSession != null)
                        profileObject.Result = threadLoadedSession.GetTopLevelResultByName(type, profileName);
                }
                // Pushed so that calls nested inside this one take it as their parent.
                profileStack.Push(profileObject);

                return profileObject;
            }
        }

        /// <summary>
        /// Also receives each finished profile entry with its details (set by a monitoring module);
        /// null when nothing does.
        /// </summary>
        public static IProfilerDetailWriter DetailWriter { get; set; }

        /// <summary>
        /// Only the object on top of this thread's stack can be ended; any other object, and the
        /// null that StartProfile can return, is ignored. Ends must therefore come in the reverse
        /// order of their starts.
        /// </summary>
        public static void RecordEndProfile(ProfileObject profileObject, TimeSpan time, int depth = 0)
        {
            lock (lockObject)
            {
                if (profileObject == null)
                {
                    return;
                }
                if (currentSession == null && threadLoadedSession == null)
                {
                    return;
                }
                if (profileStack.Count == 0 || !(profileStack.Peek() == profileObject))
                {
                    return;
                }
                profileObject.Disposed = true;

                // MemoryAtEnd is recorded as -1 by this method.
                long memory = -1;

                // The new time changes the result's count, which marks its cached totals stale on
                // their next read.
                profileObject.Result.AddTime(new ProfileTime() { Milliseconds = time.TotalMilliseconds, When = DateUtilities.Now(), MemoryAtEnd = memory, MemoryAtStart = profileObject.MemoryAtStart});
                if(profileObject.GetCreatedTypes() != null)
                    profileObject.Result.AddCreatedTypes(profileObject.GetCreatedTypes());
                if(profileObject.HasDetails)
                    profileObject.Result.AddDetails(profileObject.ProfileDetails.ToArray());

                // Read once into a local, so that the null check and the call see the same writer.
                IProfilerDetailWriter writer = DetailWriter;
                if (writer != null)
                    writer.WriteDetail(new ProfileWriterData(profileObject.ProfileName, profileObject.Result.Parents, profileObject.ProfileType),
                        profileObject.HasDetails ? profileObject.ProfileDetails.ToArray() : new ProfilerDetail[0], time);

                // Popped only after recording; the next StartProfile on this thread takes the
                // previous entry as its parent.
                profileStack.Pop();
            }
        }

        /// <summary>
        /// Counts one occurrence of the named event in the active profile session, without a
        /// duration.
        /// </summary>
        public static void Increment(ProfilerType type, string profileName, string details)
        {
            Increment(type, profileName, details, TimeSpan.Zero, 0);
        }

        /// <summary>
        /// Counts one occurrence of the named event in the active profile session with the given
        /// duration (TimeSpan.MinValue counts as none).
        /// </summary>
        public static void Increment(ProfilerType type, string profileName, string details, TimeSpan time, int depth)
        {
            // Starting and ending at once records one call with the given time under the innermost
            // open profile. depth goes through the same service filter as StartProfile.
            ProfileObject profileObject = StartProfile(type, profileName, details, depth);
            RecordEndProfile(profileObject, time == TimeSpan.MinValue ? TimeSpan.Zero : time, depth);
        }

        /// <summary>
        /// Attaches the message to this thread's innermost open profile and does nothing when none
        /// is open. It reaches the ProfileResult only when that profile ends.
        /// </summary>
        public static void AddDetail(ProfilerDetailType detailType, string s)
        {
            if(profileStack != null && profileStack.Count != 0)
            {
                var bottom = profileStack.Peek();
                if(bottom != null)
                {
                    bottom.AddProfilerDetail(s, detailType);
                }
            }
        }

        /// <summary>
        /// This method is used almost exclusively for debug purposes and to not include in major release scenarios!
        /// </summary>
        /// <param name="s"></param>
        public static void QuickAddDetail(string s)
        {
            AddDetail(ProfilerDetailType.Info, s);
        }

        /// <summary>
        /// Returns the innermost open profile of this thread, or null when none is open.
        /// </summary>
        public static ProfileObject GetBottomProfileObject()
        {
            if (profileStack == null || profileStack.Count == 0)
                return null;
            return profileStack.Peek();
        }

        #region Output Functions

        /// <summary>
        /// Serializes the whole session under lockObject, so recording calls cannot change it while
        /// it is written. The bytes can go to ResultData or to LoadXML.
        /// </summary>
        public static byte[] GetAsXML(ProfileSession session)
        {
            lock(lockObject)
            {
                var serializer = new DataContractSerializer(typeof(ProfileSession));
                using (MemoryStream stm = new MemoryStream())
                {
                    serializer.WriteObject(stm, session);
                    return stm.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns an empty array when no session has been started or loaded.
        /// </summary>
        public static byte[] GetAsXML()
        {
            if (loadedSession == null)
                return new byte[] { };
            return GetAsXML(loadedSession);
        }

        public static void LoadXML(byte[] data)
        {
            var serializer = new DataContractSerializer(typeof(ProfileSession));
            using (MemoryStream memStm = new MemoryStream(data))
            {
                // Only loadedSession is replaced; no session is started, so GetAsText() and
                // HasProfilingData then report the data that was read.
                loadedSession = (ProfileSession)serializer.ReadObject(memStm);
            }
        }

        /// <summary>
        /// Returns a message instead of a report when no session is loaded.
        /// </summary>
        public static string GetAsText()
        {
            if (loadedSession == null)
                return "no session loaded";
            return GetAsText(loadedSession);
        }

        public static string GetThreadAsText()
        {
            if (threadLoadedSession == null)
                return "no thread loaded session";
            return GetAsText(threadLoadedSession);
        }

        /// <summary>
        /// One "TypeName = count" line per type, totaled over every result in the session.
        /// </summary>
        public static string GetMemoryCountForSession(ProfileSession session)
        {
            var sb = new StringBuilder();
            var items = AssembleCountsForSession(session);

            foreach(var item in items)
            {
                sb.AppendLine(String.Format("{0} = {1}", item.Item1,item.Item2));
            }
            return sb.ToString();
        }

        public static string GetMemoryCountForResult(ProfileResult result)
        {
            var sb = new StringBuilder();
            var items = AssembleCountsForResult(result);

            foreach (var item in items)
            {
                sb.AppendLine(String.Format("{0} = {1}", item.Item1, item.Item2));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sums each type's counts across every top-level result and all of its descendants.
        /// </summary>
        public static Tuple<string, int>[] AssembleCountsForSession(ProfileSession session)
        {
            var typeCount = new Dictionary<string,int>();
            var topResults = session.GetTopLevelResults();
            foreach(var result in topResults)
            {
                ProcessResultForCount(typeCount, result);
            }

            return typeCount.Select(o => new Tuple<string,int>(o.Key, o.Value)).ToArray();
        }

        public static Tuple<string, int>[] AssembleCountsForResult(ProfileResult result)
        {
            var typeCount = new Dictionary<string, int>();
            ProcessResultForCount(typeCount, result);

            return typeCount.Select(o => new Tuple<string, int>(o.Key, o.Value)).ToArray();
        }

        /// <summary>
        /// Adds this result's own created types and then recurses into its children, so each count
        /// covers the whole subtree: Foo=2 here and Foo=3 in a child give Foo=5. Unlike
        /// GetCreatedTypeCount(false), nothing is subtracted.
        /// </summary>
        private static void ProcessResultForCount(IDictionary<string, int> list, ProfileResult pr)
        {
            // Reads CreatedTypes directly, which is null only on a deserialized result without
            // that member.
            foreach(var item in pr.CreatedTypes)
            {
                int count = 0;

                if(list.TryGetValue(item.TypeName, out count))
                {
                    list[item.TypeName] = (count + item.Count);
                }
                else
                {
                    list[item.TypeName] = item.Count;
                }
            }
            foreach (var child in pr.Children)
            {
                ProcessResultForCount(list, child);
            }
        }

        /// <summary>
        /// Writes a header, one tree per top-level result separated by dashed lines, then each
        /// processor usage value. The whole report is built under lockObject.
        /// </summary>
        public static string GetAsText(ProfileSession session)
        {
            lock (lockObject)
            {
                var sw = new StringBuilder();
                sw.AppendLine("************************************");
                sw.AppendLine("Session:      " + session.Name);
                sw.AppendLine("  Computer:   " + session.ComputerName);
                sw.AppendLine("  IP:         " + session.IpAddress);
                sw.AppendLine("  Started On: " + session.StartedOn.ToString());
                sw.AppendLine("  Ended On:   " + session.EndedOn.ToString());
                sw.AppendLine("************************************");
                sw.AppendLine();
                sw.AppendLine("-- Trace Data--");
                // Top-level results come from the session, and each tree is written with
                // OutputItem starting at level 0.
                foreach (var toplevelresult in session.GetTopLevelResults())
                {
                    OutputItem(sw, toplevelresult, 0);

                    sw.AppendLine("-----------------------------------");
                }
                sw.AppendLine("-- End Trace Data--");
                sw.AppendLine();
                sw.AppendLine();
                sw.AppendLine("-- Processor Usage--");
                Array.ForEach(session.Processor.ToArray(), p => sw.AppendLine(p.Value.ToString()));
                sw.AppendLine("-- End Processor Usage--");
                sw.AppendLine();

                return sw.ToString();
            }
        }

        /// <summary>
        /// Writes a result and then, recursively, its children, indented four spaces per level.
        /// Children are written largest total first, as Children orders them, whichever form their
        /// parent took.
        /// </summary>
        public static void OutputItem(StringBuilder sw, ProfileResult topItem, int nestLevel)
        {
            lock (lockObject)
            {
                int nextLevel = nestLevel + 1;

                // A result whose total is below IgnoreBelow gets a single line with its count and
                // total, plus its details and memory. With IgnoreBelow 10, a total of 4 ms takes
                // the short form, while 10 ms gets the full statistics because 10 is not below 10.
                if (topItem.Session.IgnoreBelow > topItem.MillisecondsWithChildren)
                {
                    sw.AppendLine(GetPadding(nestLevel) + "Item: " + topItem.ProfileName + "   Count: " + topItem.Count.ToString() + "   Total Time:" + topItem.MillisecondsWithChildren.ToString());
                    if (topItem.Details != null && topItem.Details.Length > 0)
                    {
                        foreach (var detail in topItem.Details)
                        {
                            sw.AppendLine(GetPadding(nestLevel) + "        Detail [" + detail.DetailType.ToString() + "]: " + detail.Message + " = " + detail.Count.ToString());
                        }
                    }
                    OutputMemory(sw, topItem, nestLevel);
                    // Children are still written beneath a short item, each one level deeper.
                    Array.ForEach(topItem.Children.ToArray(), p => OutputItem(sw, p, nextLevel));
                }
                else
                {
                    sw.AppendLine(GetPadding(nestLevel) + "Item: " + topItem.ProfileName);
                    sw.AppendLine(GetPadding(nestLevel) + "  Type: " + topItem.Type.ToString());
                    sw.AppendLine(GetPadding(nestLevel) + "  Total Time (ms): " + topItem.MillisecondsWithChildren.ToString());
                    sw.AppendLine(GetPadding(nestLevel) + "  Total Time w/o Children (ms): " + topItem.MillisecondsWithoutChildren.ToString());
                    sw.AppendLine(GetPadding(nestLevel) + "  Count: " + topItem.Count.ToString());
                    sw.AppendLine(GetPadding(nestLevel) + "  Min Time (ms): " + topItem.MinTime.ToString());
                    sw.AppendLine(GetPadding(nestLevel) + "  Max Time (ms): " + topItem.MaxTime.ToString());
                    sw.AppendLine(GetPadding(nestLevel) + "  Avg Time (ms): " + topItem.AvgTime.ToString());
                    OutputMemory(sw, topItem, nestLevel);
                    if (topItem.Details != null && topItem.Details.Length > 0)
                    {
                        foreach (var detail in topItem.Details)
                        {
                            sw.AppendLine(GetPadding(nestLevel) + "        Detail [" + detail.DetailType.ToString() + "]: " + detail.Message + " = " + detail.Count.ToString());
                        }
                    }
                    Array.ForEach(topItem.Children.ToArray(), p => OutputItem(sw, p, nextLevel));

                }
            }
        }

        /// <summary>
        /// Adds memory lines for one result at the item's indentation.
        /// </summary>
        private static void OutputMemory(StringBuilder sw, ProfileResult topItem, int nestLevel)
        {
            var memtotal = topItem.TotalMemory;

            // The memory line is left out when the kilobyte total is 0.
            if (memtotal != 0)
            {

                sw.AppendLine(GetPadding(nestLevel) + "  TotalMemory (kb): " + memtotal.ToString("N0"));
            }
            // Created types are listed two levels deeper than the item, each entry three levels
            // deeper.
            if (topItem.CreatedTypes.Length != 0)
            {
                sw.AppendLine(GetPadding(nestLevel + 2) + "Created Types: ");
                Array.ForEach(topItem.CreatedTypes, td => sw.AppendLine(GetPadding(nestLevel + 3) + td.TypeName + " = " + td.Count.ToString()));
            }
        }

        /// <summary>
        /// Four spaces per level, so level 2 gives eight spaces; zero or a negative level gives an
        /// empty string.
        /// </summary>
        public static string GetPadding(int level)
        {
            string pad = "";
            for (int i = 0; i < level; i++)
            {
                pad += "    ";
            }
            return pad;
        }

        #endregion

        /// <summary>
        /// Returns the last full session started, or the one read by LoadXML; null before either
        /// happens and after ClearProfileSessions.
        /// </summary>
        public static ProfileSession GetLoadedSession()
        {
            return loadedSession;
        }
        #endregion
    }
}
