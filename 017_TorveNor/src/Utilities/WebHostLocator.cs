using System.IO;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Where the web host lives: its folder on this server (the Web Host directory of the
    /// settings) and the virtual directory it is served under.
    /// </summary>
    public static class WebHostLocator
    {
        /// <summary>
        /// The Web Host directory as the settings give it; null when it is not set.
        /// </summary>
        public static string GetWebHostLocalPath()
        {
            return Settings.GetSettings().WebLibsLocation;
        }

        /// <summary>
        /// The Web Host directory as a full path; null when it is not set.
        /// </summary>
        public static string GetWebHostPhysicalPath()
        {
            string localPath = GetWebHostLocalPath();
            return string.IsNullOrEmpty(localPath) ? null : Path.GetFullPath(localPath);
        }

        /// <summary>
        /// The virtual directory with a leading slash, for example "/decisions"; "/" when the
        /// web host is served at the site root.
        /// </summary>
        public static string GetWebHostVirtualDir()
        {
            return "/" + (Settings.GetSettings().VirtualDirectoryName ?? string.Empty).Trim('/');
        }
    }
}
