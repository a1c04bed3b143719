using System;

namespace TorveNor.Utilities
{
    /// <summary>
    /// The entity whose data is being written out to files on this thread. While one is set, the
    /// files stored during the write are moved next to that entity's data and associated with it.
    /// The flow engine resets these values when the thread is reused.
    /// </summary>
    public static class ExternalFileDataWriter
    {
        [ThreadStatic]
        public static string EntityId;

        [ThreadStatic]
        public static Type EntityType;

        [ThreadStatic]
        public static string EntityDirectory;

        /// <summary>
        /// True while an entity's data is being written out on this thread.
        /// </summary>
        public static bool ShouldExternalWrite()
        {
            return !string.IsNullOrEmpty(EntityId) && EntityType != null;
        }
    }
}
