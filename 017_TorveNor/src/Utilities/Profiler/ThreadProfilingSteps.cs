/*
 * Exposes profiler controls as flow steps. Two checks report whether thread or full profiling is
 * on. One step starts a named thread profile session, and another ends it by saving profile data.
 * Each method only forwards to ProfilerService.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using System;

namespace TorveNor.Utilities.Profiler
{
    [AutoRegisterMethodsOnClass(true, "Flow Management", "Profiling")]
    public static class ThreadProfilingSteps
    {
        [ShapeImageAndColorProvider((string)null, "flow step images|is_flow_profiling_on.svg")]
        public static bool IsFlowProfilingOn()
        {
            return ProfilerService.IsThreadProfilingOn();
        }

        [ShapeImageAndColorProvider((string)null, "flow step images|is_full_profiling_on.svg")]
        public static bool IsFullProfilingOn()
        {
            return ProfilerService.IsFullProfilingOn();
        }

        [ShapeImageAndColorProvider((string)null, "flow step images|start_thread_profile_session.svg")]
        public static void StartThreadProfileSession(string name, int maxLengthInMin = 5, int ignoreBelowMilliseconds = 5, bool onlyProfileTopLevelServiceMethods = false, ThreadProfileEndBehavior endBehavior = ThreadProfileEndBehavior.WriteToLog)
        {
            // Minutes become a TimeSpan here, so the default of 5 gives a five-minute limit. The
            // millisecond threshold and the end behavior pass through unchanged.
            ProfilerService.StartThreadProfileSession(name, TimeSpan.FromMinutes(maxLengthInMin), ignoreBelowMilliseconds, endBehavior);
        }

        [ShapeImageAndColorProvider((string)null, "flow step images|end_thread_profile_session.svg")]
        public static void EndThreadProfileSession()
        {
            ProfilerService.SaveProfileData();
        }
    }
}
