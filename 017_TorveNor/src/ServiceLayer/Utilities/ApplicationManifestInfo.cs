/*
 * Plain data holders for an application manifest, which holds one theme named by a name, timestamp
 * and file name.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public class ApplicationManifestInfo
    {
        private ApplicationThemeInfo theme;

        public ApplicationThemeInfo Theme
        {
            get { return theme; }
            set { theme = value; }
        }
    }

    public class ApplicationThemeInfo
    {
        public string Name { get; set; }
        public string Timestamp { get; set; }
        public string FileName { get; set; }
    }

}
