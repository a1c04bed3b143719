/*
 * Holds an application's theme details as plain settable values: ApplicationManifestInfo carries
 * one ApplicationThemeInfo, whose name, timestamp and file name are unchecked strings.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Utilities
{
    public class ApplicationManifestInfo
    {
        private ApplicationThemeInfo theme;

        public ApplicationThemeInfo Theme
        {
            get => theme;
            set => theme = value;
        }
    }

    public class ApplicationThemeInfo
    {
        public string Name { get; set; }
        public string Timestamp { get; set; }
        public string FileName { get; set; }
    }
}
