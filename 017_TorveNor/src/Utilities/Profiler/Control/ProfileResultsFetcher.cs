/*
 * Looks up profiler results by id in the currently loaded profiling session, and registers itself
 * as the fetcher for ProfileResultData when initialized.
 */
#region

using System;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

#endregion

namespace TorveNor.Utilities.Profiler.Control
{
    public class ProfileResultsFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            if (ProfilerService.GetLoadedSession() == null)
                return null;
            
            if (ProfilerService.GetLoadedSession().GetById(id) != null) 
                return ProfileResultsDataSource.CreateProfilerResult(ProfilerService.GetLoadedSession(), ProfilerService.GetLoadedSession().GetById(id));
            // An unknown id yields a named placeholder entity rather than null; null is returned
            // only when no session is loaded.
            return new NamedNullEntity("Result Not Found");
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ProfileResultData), this);
        }
    }
}
