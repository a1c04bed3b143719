/*
 * Carries one user's profiling totals under one profile name; as a data contract, exactly the four
 * DataMember properties are serialized.
 */
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Profiler.Control
{
    [DataContract]
    public class ProfileUserDetails
    {
        string userId;
        [DataMember]
        public string UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }
        string profileName;
        [DataMember]
        public string ProfileName
        {
            get
            {
                return profileName;
            }
            set
            {
                profileName = value;
            }
        }
        /// <summary>
        /// Summed from the Count of every matching user timing by the data source, so it starts at
        /// 0.
        /// </summary>
        int userCount;
        [DataMember]
        public int UserCount
        {
            get
            {
                return userCount;
            }
            set
            {
                userCount = value;
            }
        }
        /// <summary>
        /// Running sum of the UserTime of every matching user timing.
        /// </summary>
        long totalUserTime;
        [DataMember]
        public long TotalUserTime
        {
            get
            {
                return totalUserTime;
            }
            set
            {
                totalUserTime = value;
            }
        }
    }
}
