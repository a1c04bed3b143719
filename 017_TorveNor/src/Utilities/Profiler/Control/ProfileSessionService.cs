using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.Profiler.Control
{
    /// <summary>
    /// Gives the profiler pages the profiling sessions stored under the profiler folder (ProfileResults).
    /// </summary>
    public class ProfileSessionService
    {
        /// <summary>
        /// The session stored in the ProfileResults with the given id (the id the profile page link carries);
        /// null when there is no such entity or its data does not read.
        /// </summary>
        public ProfileSession GetProfileSessionData(AbstractUserContext userContext, string profileSessionId)
        {
            ProfileResults profileResults = new ORM<ProfileResults>().Fetch(profileSessionId);
            return profileResults == null ? null : profileResults.GetProfileSession();
        }
    }
}
