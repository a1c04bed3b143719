/*
 * Connects to a Windows file share through the WNet functions of mpr.dll and returns a disposable
 * handle that cancels that connection. Access checks the settings and the platform, builds the UNC
 * root and the account name, fills a NetResource and calls WNetAddConnection2. A nonzero return
 * code becomes a Win32Exception, so a handle is returned only after a connect that succeeded. The
 * ShareConnection keeps only the remote name, and its Dispose cancels the connection with force
 * and then clears the name. Callers should hold the returned object in a using block for as long
 * as they work with the share.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Opens a connection to a Windows file share with the given account for as long as the
    /// returned object lives; disposing it closes the connection.
    /// </summary>
    public static class NwtworkedFileShareHelper
    {
        private const int RESOURCETYPE_DISK = 1;
        private const int CONNECT_TEMPORARY = 4;

        /// <summary>
        /// Laid out sequentially with Unicode strings so the marshaller passes it as the structure
        /// WNetAddConnection2 expects; the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int ResourceType;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        /// <summary>
        /// Returns zero on success and a Win32 error code otherwise; Access turns a nonzero code
        /// into an exception.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>
        /// Connects to \\ServerIPOrDNS with the settings' account, "Domain\User" when a domain
        /// prefix is given.
        /// </summary>
        public static IDisposable Access(NetworkedFileConnectionSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            if (!OperatingSystem.IsWindows())
                throw new PlatformNotSupportedException("Networked file shares can only be reached from a Windows server.");

            // Only the server root is named here. For example, ServerIPOrDNS "fs01" gives \\fs01,
            // and no share name is appended.
            string remoteName = @"\\" + settings.ServerIPOrDNS;
            // Domain "CORP" and user "svc" give "CORP\svc"; a null or empty prefix passes the user
            // name unchanged.
            string userName = string.IsNullOrEmpty(settings.DomainPrefixForUserName)
                ? settings.UserName
                : settings.DomainPrefixForUserName + @"\" + settings.UserName;

            NetResource resource = new NetResource
            {
                ResourceType = RESOURCETYPE_DISK,
                RemoteName = remoteName
            };
            // LocalName stays null, so no drive letter is mapped and the connection is to the
            // remote name only.
            int result = WNetAddConnection2(resource, settings.Password, userName, CONNECT_TEMPORARY);
            if (result != 0)
                throw new Win32Exception(result, "Could not connect to " + remoteName);

            return new ShareConnection(remoteName);
        }

        private sealed class ShareConnection : IDisposable
        {
            private string remoteName;

            public ShareConnection(string remoteName)
            {
                this.remoteName = remoteName;
            }

            public void Dispose()
            {
                // The name is null after the first Dispose, so repeated calls cancel the
                // connection only once.
                if (remoteName != null)
                {
                    // With force set to true, the connection is cancelled even while files on it
                    // are open; the return code is ignored.
                    WNetCancelConnection2(remoteName, 0, true);
                    remoteName = null;
                }
            }
        }
    }
}
