/*
 * Produces time-ordered GUIDs. On Windows it uses the rpcrt4 UuidCreateSequential call; elsewhere
 * it uses Guid.CreateVersion7. A nonzero status from the native call falls back to a random
 * Guid.NewGuid.
 */
using System;
using System.Runtime.InteropServices;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Wrapper around the Windows <c>UuidCreateSequential</c> GUID
    /// generating function, as documented on MSDN:
    /// 
    ///     http://msdn.microsoft.com/en-us/library/windows/desktop/aa379322(v=vs.85).aspx
    /// </summary>
    public class SequentialGuid
    {
        [DllImport("rpcrt4.dll", SetLastError = true)]
        public static extern int UuidCreateSequential(out Guid guid);

        public static Guid NewGuid()
        {
            // rpcrt4 is Windows only; elsewhere a version 7 GUID is the time-ordered one.
            if (!OperatingSystem.IsWindows())
                return Guid.CreateVersion7();

            Guid g;
            int result = UuidCreateSequential(out g);
            if (result != 0)
                return Guid.NewGuid();

            return g;
        }

        /// <summary>
        /// The private constructor prevents instances, so only the static members are used.
        /// </summary>
        private SequentialGuid() { }
    }
}
