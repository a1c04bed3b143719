/*
 * Records one profiling span: the constructor stamps the start time and can snapshot heap size,
 * callers attach detail messages and count created types while it runs, and Dispose hands the
 * elapsed time to ProfilerService.RecordEndProfile. Details are merged by message text, so repeats
 * raise a count instead of adding rows. Id comes from the ProfileResult assigned later and stays
 * null until then.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Profiler
{
    public class ProfileObject : IDisposable
    {
        ConcurrentDictionary<string, ProfilerDetail> _profileDetails;
        ProfileResult _result;
        long memoryAtStart;
        Dictionary<string, int> objectsCreated = new Dictionary<string, int>();

        public ProfileObject(ProfilerType profileType, string profileName, string profileDetails, bool captureMemory=false)
        {
            this.StartTime = DateUtilities.Now();
            this.ProfileType = profileType;
            this.ProfileName = profileName;
            if (!string.IsNullOrEmpty(profileDetails))
            {
                this.AddProfilerDetail(profileDetails, ProfilerDetailType.Info);
            }
            if (captureMemory)
            {
                // Passing false reads the current total without forcing a collection first, so the
                // figure can include garbage not yet collected.
                memoryAtStart = GC.GetTotalMemory(false);
            }
        }

        public void AddProfilerDetail(string profileDetails, ProfilerDetailType detailType)
        {
            if (_profileDetails == null)
            {
                _profileDetails = new ConcurrentDictionary<string, ProfilerDetail>();
            }
            ProfilerDetail found = null;
            // A repeated message only bumps Count and the repeat's detailType is ignored; adding
            // "query" as Info and then as Warning leaves one Info detail with Count 2.
            if (_profileDetails.TryGetValue(profileDetails, out found))
            {
                found.Count++;
            }
            else
            {
                _profileDetails.TryAdd(profileDetails, new ProfilerDetail(detailType, profileDetails));
            }
        }

        public ProfilerType ProfileType { get; set; }
        public string ProfileName { get; set; }
        public ProfilerDetail[] ProfileDetails
        {
            get
            {
                // Callers get an empty array instead of null before any detail is added;
                // HasDetails tells the two cases apart.
                return _profileDetails == null ? new ProfilerDetail[0] : _profileDetails.Values.ToArray();
            }
        }
        public string Id
        {
            get
            {
                return Result == null ? null : Result.Id;
            }
        }

        public string ParentId { get; set; }

        public long MemoryAtStart { get { return memoryAtStart; } }

        public ProfileResult Result 
        { 
            get
            {
                return _result;
            } 
            set
            {
                _result = value; 
            }
        }

        public DateTime StartTime { get; set; }
        public bool Disposed { get; set; }

        public bool HasDetails
        {
            get
            {
                return _profileDetails != null;
            }
        }

        public void Dispose()
        {
            // Returns at once when Disposed is already true; otherwise the elapsed time is now
            // minus StartTime.
            if (Disposed) return;
            ProfilerService.RecordEndProfile(this, DateUtilities.Now().Subtract(StartTime), 0);
        }

        public void ObjectCreated(string type)
        {
            int count = 0;
            // TryGetValue leaves count at zero for an unseen type, so the first call stores 1.
            objectsCreated.TryGetValue(type, out count);
            count++;
            objectsCreated[type] = count;
        }

        public ProfileTypeData[] GetCreatedTypes()
        {
            return objectsCreated.Select(c => new ProfileTypeData() { TypeName = c.Key, Count = c.Value }).ToArray();
        }
    }
}
