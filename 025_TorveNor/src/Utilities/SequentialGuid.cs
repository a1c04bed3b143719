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
            Guid g;
            int result = UuidCreateSequential(out g);
            if (result != 0)
                return Guid.NewGuid();

            return g;
        }

        private SequentialGuid() { }
    }
}
