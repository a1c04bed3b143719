/*
 * Wraps a single ApplicationThemeInfo. The Theme property only stores and returns it, and it stays
 * null until set.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public class ApplicationManifestInfo
    {
        private ApplicationThemeInfo theme;
        public ApplicationThemeInfo Theme
        {
            get
            {
                return theme;
            }
            set
            {
                theme = value;
            }
        }

    }
 
}
