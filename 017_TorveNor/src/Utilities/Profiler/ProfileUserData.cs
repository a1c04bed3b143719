/*
 * Serializable per-user record holding a user id, a count and a long UserTime. ProfileTimeSummary
 * carries these in its UserTimes array.
 */
using System.Runtime.Serialization;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities.Profiler
{
    [DataContract]
    public class ProfileUserData
    {
        #region UserId
        string userId;
        [DataMember]
        public string UserID
        {
            get { return userId; }
            set { userId = value; }
        }
        #endregion

        #region Count
        int count;
        [DataMember]
        public int Count
        {
            get { return count; }
            set { count = value; }
        }
        #endregion

        #region UserTime
        long userTime;
        [DataMember]
        public long UserTime
        {
            get { return userTime; }
            set { userTime = value; }
        }
        #endregion
    }
}
