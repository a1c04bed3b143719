/*
 * Builds report rows of per-user profiling totals from the loaded session, registered as a report
 * element under Infrastructure and Profiling. Results are grouped by profile name; within a group
 * every result's user timings are merged by user id, so each row is one user under one profile
 * name.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Profiler.Control
{
    [Writable]
    [AutoRegisterReportElement("ProfileUserDetailsDataSource", new string[] { "Infrastructure", "Profiling" })]
    public class ProfileUserDetailsDataSource : ObjectCustomDataSource<ProfileUserDetails>
    {
        public override object[] GetObjectsForReport()
        {
            List<ProfileUserDetails> details = new List<Control.ProfileUserDetails>();

            
            // With no loaded session the null-conditional gives null, the loop is skipped and an
            // empty array is returned.
            var allByName = ProfilerService.GetLoadedSession()?.Results.GroupBy(r => r.ProfileName);

            if (allByName != null)
            {
                foreach (var item in allByName)
                {
                    // A fresh lookup per profile name lets the same user appear once for each
                    // profile name.
                    Dictionary<string, ProfileUserDetails> detailsLookup = new Dictionary<string, ProfileUserDetails>();

                    foreach (var inner in item)
                    {
                        ProfileUserData[] userData = inner.GetAllUserTiming(100);
                        foreach (var each in userData)
                        {
                            // Timings without a user id are left out of the totals.
                            if (each.UserID != null)
                            {
                                ProfileUserDetails single = null;
                                // The first timing for a user creates the row; for example, user A
                                // with counts 3 and 4 in two results of one profile name gives one
                                // row with UserCount 7.
                                if (!detailsLookup.TryGetValue(each.UserID, out single))
                                {
                                    single = new Control.ProfileUserDetails();
                                    single.UserId = each.UserID;
                                    single.ProfileName = inner.ProfileName;
                                    detailsLookup[each.UserID] = single;
                                }

                                single.UserCount += each.Count;
                                single.TotalUserTime += each.UserTime;
                            }
                        }
                    }
                    details.AddRange(detailsLookup.Values);
                }
            }

            return details.ToArray();
        }
    }
}
