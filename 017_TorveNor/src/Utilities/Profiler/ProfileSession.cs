/*
 * Holds one profiling session's results as a tree indexed two ways: by a composite parent-and-name
 * key and by generated id. Callers get or create results through GetTopLevelResultByName and
 * GetResultByParentAndName, and a new child is linked to its parent only if the parent is found by
 * id. Results is the serialized form, and its setter rebuilds both indexes and the child links
 * after loading. Summarize recomputes every result and drops those that report themselves
 * collectable. GetSessions loads an array of sessions from file bytes in either JSON or
 * DataContract form.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace TorveNor.Utilities.Profiler
{
	/// <summary>
	/// Profile Session is a way to separate out profiling results into separate programatic units, so that they
	/// can be combined or compared against each other easier.  You might want a session around a specific scenario
	/// or a specific event to track, which will enable you to check performance between different types of executions, or improvements.
	/// 
	/// </summary>
	[DataContract]
	public class ProfileSession
	{
		#region Variables and Constructors

		String name = null;
		String computerName = null;
		String ipAddress = null;
		ThreadProfileEndBehavior endBehavior;
        /// <summary>
        /// Keyed by ProfileName alone for top-level results and by ParentId concatenated with
        /// ProfileName for children.
        /// </summary>
        ConcurrentDictionary<string, ProfileResult> resultsByParentAndName = new ConcurrentDictionary<string, ProfileResult>();
        /// <summary>
        /// Same results keyed by their generated Id, used to find parents.
        /// </summary>
        ConcurrentDictionary<string, ProfileResult> resultsById = new ConcurrentDictionary<string, ProfileResult>();
		DateTime startedOn = DateUtilities.Now();
		int ignoreBelow = 5;

       
        /// <summary>
        /// Leaves Name and SessionId null; Json.NET uses this constructor and then fills the
        /// members from the data.
        /// </summary>
        public ProfileSession()
        {
        }

		public ProfileSession(String name)
		{
			this.name = name;
            // Only the named constructor assigns a new sequential SessionId.
            this.SessionId = SequentialGuid.NewGuid().ToString();
		}

		#endregion

		#region Methods and Properties

        /// <summary>
        /// Gets the by parent and name.
        /// </summary>
        /// <param name="profileType"></param>
        /// <param name="parentId">The parent id.</param>
        /// <param name="profileName">The profile name.</param>
        /// <returns></returns>
        public ProfileResult GetResultByParentAndName(ProfilerType profileType, String parentId, String profileName)
        {
            ProfileResult val = null;
            // The lookup key is plain concatenation: parent id "abc" and name "Load" give
            // "abcLoad". A hit returns the existing result unchanged.
            if(resultsByParentAndName.TryGetValue((parentId + profileName), out val)){
                return val;
            }

            if (val == null)
            {
                val = new ProfileResult();
                val.ProfileName = profileName;
                val.Id = SequentialGuid.NewGuid().ToString();
                val.Type = profileType;
                // If the parent id is not registered, the new result is still stored but has no
                // parent link.
                ProfileResult parent = GetById(parentId);
                if (parent != null)
                {
                    val.SetParent(parent);
                    parent.AddChild(val);
                }
                // The result goes into both maps so that later GetById calls can use it as a
                // parent.
                resultsByParentAndName.TryAdd((parentId + profileName), val);
                resultsById.TryAdd(val.Id, val);
            }
            val.Session = this;

            return val; 
        }

        /// <summary>
        /// Gets the by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public ProfileResult GetById(String id)
        {
            ProfileResult returnResult = null;
            // Returns null for an unknown id; a null id makes the ConcurrentDictionary throw
            // ArgumentNullException.
            resultsById.TryGetValue(id, out returnResult);
            return returnResult;
        }

		/// <summary>
		/// Gets the by name.
		/// </summary>
		/// <param name="profileName">Name of the profile.</param>
		/// <returns></returns>
		public ProfileResult GetTopLevelResultByName(ProfilerType profileType, String profileName)
		{
            ProfileResult val = null;
            // Top-level results use the bare profile name as key, matching the key the Results
            // setter uses for entries with no ParentId.
            if(resultsByParentAndName.TryGetValue(profileName, out val)){
                return val;
            }
			if (val == null)
			{
				val = new ProfileResult();
                val.Id = SequentialGuid.NewGuid().ToString();
				val.ProfileName = profileName;
                val.Type = profileType;
                resultsByParentAndName.TryAdd(profileName, val);
                resultsById.TryAdd(val.Id, val);
			}
			val.Session = this;
			
			
			return val; 
		}

        [DataMember]
        public ThreadProfileEndBehavior EndBehavior
        {
            get { return endBehavior; }
            set { endBehavior = value; }
        }

        [DataMember]
        public int IgnoreBelow
        {
            get { return ignoreBelow; }
            set { ignoreBelow = value; }
        }

        [Obsolete]
        [DataMember]
        public System.Collections.Generic.List<ProcessorUsage> Processor
        {
            get { return null; }
            set { }
        }

        [DataMember]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        public String SessionId { get; set; }

        [DataMember]
        public ProfileResult[] Results
        {
            get { 
                ProfileResult[] results = resultsByParentAndName.Values.ToArray();
                // Checks only the first element; if it has no Session, every result is pointed
                // back at this session before the array is returned.
                if (results.Length > 0 && results.First().Session == null)
                {
                    Array.ForEach(results, (s) => s.Session = this);
                }
                return results.ToArray(); 
            }
            set { 
                // Both maps are allocated here because DataContractSerializer creates objects
                // without running field initializers.
                resultsByParentAndName = new ConcurrentDictionary<string,ProfileResult>();
                resultsById = new ConcurrentDictionary<string,ProfileResult>();
                if (value != null)
                {
                    foreach (ProfileResult result in value)
                    {
                        resultsById[result.Id] = result;
                        if (result.ParentId == null)
                        {
                            resultsByParentAndName[result.ProfileName] = result;
                        }
                        else
                        {
                            resultsByParentAndName[result.ParentId + result.ProfileName] = result;
                        }
                        result.Session = this;
                    }
                    // A second pass is used so that a child listed before its parent in the array
                    // can still be attached once every id is indexed.
                    foreach (ProfileResult result in value)
                    {
                        if (result.ParentId != null)
                        {
                            ProfileResult parent = null;
                            if (resultsById.TryGetValue(result.ParentId, out parent))
                                parent.AddChild(result);
                        }
                    }
                }
            }
        }

        [DataMember]
        public DateTime StartedOn
        {
            get { return startedOn; }
            set { startedOn = value; }
        }

        [DataMember]
        public String ComputerName
        {
            get { return computerName; }
            set { computerName = value; }
        }

        [DataMember]
        public String IpAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }

        [Obsolete]
        [DataMember]
        public Boolean CaptureMemoryDetails { get; set; }

        #endregion

        #region Summarizing Functionality
        #region 6.1 Optimized Functionality

        internal void Summarize()
        {
            DateTime currentTime = DateTime.Now;
            //Over double our summarization time - to prevent beginning of session leaking in
            startedOn = currentTime.Subtract(TimeSpan.FromMinutes(20));
            //Update all of the times
            var results = resultsByParentAndName.ToArray();
            // Every summary is computed before any removal, so ShouldCollect sees values from the
            // current pass.
            foreach (var result in results)
            {
                result.Value.ComputeSummary(currentTime);
            }

            // Clean it up
            foreach (var result in results)
            {
                if (result.Value.ShouldCollect())
                {
                    ProfileResult removed = null;
                    resultsByParentAndName.TryRemove(result.Key, out removed);
                    resultsById.TryRemove(result.Value.Id, out removed);

                    if (result.Value.ParentId != null)
                    {
                        ProfileResult parent = null;
                        if (resultsById.TryGetValue(result.Value.ParentId, out parent))
                        {
                            // A collected child is also removed from its parent's child list by
                            // name; the parent has to still be in resultsById to be found.
                            parent.RemoveChild(result.Value.ProfileName);
                        }
                    }
                }
            }
        }

        #endregion
        #endregion

		public static ProfileSession[] GetSessions(FileData file)
		{
		    try
		    {
		        // Tries JSON first, reading the bytes as UTF-8.
		        JsonSerializer ser2 = new JsonSerializer();
		        StringReader reader2 = new StringReader(Encoding.UTF8.GetString(file.Contents));
		        return ser2.Deserialize<ProfileSession[]>(new JsonTextReader(reader2));
		    }
		    catch
		    {
		        // Any JSON failure falls back to DataContractSerializer on the same bytes; if that
		        // also fails, the exception propagates.
		        DataContractSerializer ser = new DataContractSerializer(typeof(ProfileSession[]));
		        using (MemoryStream fs = new MemoryStream(file.Contents))
		        {
		            return (ProfileSession[])ser.ReadObject(fs);
		        }
		    }
		}

		
		public ProfileResult[] GetTopLevelResults()
		{
            // Keeps only the results that have no parent, sorts them by ProfileResult's own
            // comparison, then reverses the array so it is in descending order.
            ProfileResult[] resultsOnly = this.Results.Where(r => r.ParentId == null).ToArray();
            Array.Sort(resultsOnly);
            Array.Reverse(resultsOnly);
            return resultsOnly;
		}
	}
}
